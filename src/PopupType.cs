/// <summary>
/// Identifies each pop-up kind; the manager matches these values against the type field on prefabs
/// and instances.
/// </summary>
public enum PopupType
{
    LevelUp = 0,
    Visual2048 = 1,
    PowerUP = 2,
    ThemeUnlock = 3,
    InteractiveTutorial = 4,
    Challenge = 5,
}
