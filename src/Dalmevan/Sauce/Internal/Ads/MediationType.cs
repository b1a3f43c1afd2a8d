/*
 * Lists the ad mediation choices available: none or Mopub.
 */
namespace Dalmevan.Sauce.Internal.Ads
{
    public enum MediationType
    {
        None,
        Mopub,
    }
}
