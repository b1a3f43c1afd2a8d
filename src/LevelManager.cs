/*
 * Switches between the main menu scene and the game scene, and sets up ads for whichever scene is
 * active. In the main menu, Start schedules a cross-promo after one second, hides the banner and
 * shows the GDPR banner. When the player returns from a challenge, it also opens the challenges UI
 * and may show an interstitial. In other scenes it shows the banner. Start then registers this
 * instance on Global.instance. Every scene load first stops all Animation components and strips
 * their clips.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour {

    string currentSceneName;
    private static string mainSceneName = "1_Main_Menu";
    private static string gameSceneName = "2_Game_Phone";

    [SerializeField]
    MainMenuGUI m_mainMenuGUI;

    void Start() {
        currentSceneName = SceneManager.GetActiveScene().name;

        // The active scene is matched by its exact name string, so this branch depends on the
        // scene keeping the name in mainSceneName.
        if (currentSceneName == mainSceneName) {
            StartCoroutine(DelayedCrossPromo(true));
            DalmevanSauce.HideBanner();

            DalmevanSauce.ShowGDPRBanner();

            if (Global.instance.m_cameFromChallenge) {
                m_mainMenuGUI.ShowChallengesUI();
                // The flag is cleared so that a later return to the menu does not reopen the
                // challenges UI.
                Global.instance.m_cameFromChallenge = false;

                Debug.Log ("###############################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################################");

                // The interstitial appears only when PremiumAll is 0 and one is ready; its
                // completion callback does nothing.
                if (StoredIAPData.PremiumAll == 0 && DalmevanSauce.IsInterstitialAvailable()) {
                    DalmevanSauce.ShowInterstitial(delegate { return; }, false);
                }
            }
        }
        else{
            DalmevanSauce.ShowBanner(null);
        }

        Global.instance.levelManager = this;
    }



    /// <summary>
    /// Waits one second of scaled time, then shows or hides the cross-promo according to the flag.
    /// </summary>
    IEnumerator DelayedCrossPromo(bool showCrossPromo){
        yield return new WaitForSeconds(1);
        if( showCrossPromo ){
            DalmevanSauce.ShowCrossPromo(null, null);
        }
        else{
            DalmevanSauce.HideCrossPromo();
        }
    }



    public void LoadGame() {
        LoadScene(gameSceneName);
    }
    
    public void LoadMainMenu() {
        // Outside challenge mode, if the game manager reports a save in progress, the call returns
        // without loading anything, and a caller must invoke it again later.
        if ( Global.instance.gameManger != null && !Global.IsGameModeChallenge){
            while( Global.instance.gameManger.m_saving == true ){
                return;
            }
        }
            
        LoadScene(mainSceneName);
    }
    
    public void LoadScene(string name) {
        DoManualAnimationCleanup();
        Debug.Log("Loading Scene:  " + name);
        SceneManager.LoadScene(name);
    }

    /// <summary>
    /// Runs before every scene load. Each clip is gathered into a set first and removed only after
    /// the loop over the component's states has finished. The set also collapses a clip that
    /// several states share into a single removal.
    /// </summary>
    private void DoManualAnimationCleanup(){
        Animation anim;
        Object[] allAnimations = GameObject.FindObjectsOfType(typeof(Animation));
        for (int a = 0; a < allAnimations.Length; a++){
            anim = (Animation)allAnimations[a];
            anim.Stop();
            System.Collections.Generic.HashSet<AnimationClip> clipsToRemove = new System.Collections.Generic.HashSet<AnimationClip>();
            foreach (AnimationState state in anim){
                clipsToRemove.Add(state.clip);
            }
            foreach (AnimationClip clip in clipsToRemove){
                anim.RemoveClip(clip);
            }
        }
    }
}
