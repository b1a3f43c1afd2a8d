/*
 * Fills the game-over screen from values stored in PlayerPrefs. In regular mode Start shows the
 * last and best scores with thousands separators and tints the level background with the colour
 * saved under "LevelColor". OnModifyLocalization puts the stored level number into the {LEVEL}
 * placeholder of the current translation.
 */
using UnityEngine.UI;
using UnityEngine;
using I2.Loc;



public class GameOverManager : MonoBehaviour {

    public Text score;
    public Text highScore;
    public Image LevelBG;
    public Text LevelText;
    public LocalizedString LevelTextLocString;
    public int LevelColorSize = 10;
    private Localize localize;

    void Start() {
        localize = LevelText.GetComponent<Localize>();
        if (Global.IsGameModeRegular) {
            score.text = string.Empty + PlayerPrefsManager.GetScore().ToString("N0");
            highScore.text = string.Empty + PlayerPrefsManager.GetHighScore().ToString("N0");
            LevelBG.color = GetColor(PlayerPrefs.GetInt("Level", 1));
        }
    }


    public void OnModifyLocalization() {
        if ( string.IsNullOrEmpty(Localize.MainTranslation) ){
            return;
        }

        int level = PlayerPrefs.GetInt("Level", 1);
        // Only the {LEVEL} token is replaced, and the level defaults to 1 if none was ever stored.
        Localize.MainTranslation = Localize.MainTranslation.Replace("{LEVEL}", level.ToString());
    }


    public Color GetColor(int level){
        // Parses the JSON colour that LevelSystem.SetCurrentLevel writes under "LevelColor",
        // whatever level is passed.
        return JsonUtility.FromJson<Color>(PlayerPrefs.GetString("LevelColor"));
    }



}
