/*
 * Names of the player cohorts that Global.UseAB compares with the cohort DalmevanSauce reports.
 */
public static class PlayerCohorts
{
    public const string InGameCurrency = "InGameCurrency";
    public const string ChallengesAndRewards = "ChallengesAndRewards";
    public const string VIPAccess = "VIPAccess";
}
