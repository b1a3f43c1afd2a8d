/// <summary>
/// Identifies each intro tutorial; the tutorial pop-up receives it through InteractivePopupData.
/// </summary>
public enum TutorialType
{
    FirstGame = 0,
    ClassicSolitaire = 1,
    Halloween = 2,
    CardRefresh = 3,
}
