/*
 * Plays background music and one-shot sound effects, and registers itself on Global at start. One
 * saved on/off flag under the "Sound" key controls effects and music together, so toggling sound
 * also stops or restarts the music. Each named event method routes its clip through PlaySound.
 */
using UnityEngine;

public class SoundSystem : MonoBehaviour
{
    public AudioSource sfxSource;
    public AudioSource bgmSource;

    [Header("BGM")]

    public AudioClip bgm;

    [Header("SFX")]

    public AudioClip noMerge;
    public AudioClip discard;
    public AudioClip mergeDefault;
    public AudioClip merge2048;
    public AudioClip mergeWildCard;
    public AudioClip outerGlow;
    public AudioClip menu;
    public AudioClip levelup;
    public AudioClip gameOver;
    public AudioClip Bomb;
    public AudioClip PowerUpIntro;
    public AudioClip ThemeUnlock;

    public bool playBGM = true;
    public bool playSFX = true;

    string SaveKey = "Sound";

    private void Start()
    {
        Global.instance.sound = this;

        // With no saved value, the inspector values of playSFX and playBGM are kept.
        if (PlayerPrefs.HasKey(SaveKey))
        {
            playSFX = PlayerPrefsManager.GetBool(SaveKey);
            playBGM = playSFX;
        }   

        RestartBGM();
    }

    public void NoMerge()
    {
        PlaySound(noMerge);
    }

    public void Discard()
    {
        PlaySound(discard);
    }

    public void MergeDefault()
    {
        PlaySound(mergeDefault);
    }

    public void Merge2048()
    {
        PlaySound(merge2048);
    }

    public void MergeWildCard()
    {
        PlaySound(mergeWildCard);
    }

    public void OuterGlow()
    {
        PlaySound(outerGlow);
    }

    public void Menu()
    {
        PlaySound(menu);
    }

    public void LevelUp()
    {
        PlaySound(levelup);
    }

    public void GameOver()
    {
        PlaySound(gameOver);
    }

    public void UnlockTheme()
    {
        PlaySound(ThemeUnlock);
    }

    public void IntroducePowerUp()
    {
        PlaySound(PowerUpIntro);
    }

    public void BombSound()
    {
        PlaySound(Bomb);
    }

    public void PlaySound(AudioClip clip)
    {
        // Effects are skipped when sound is off or when an event's clip is unassigned; PlayOneShot
        // lets overlapping effects play at once.
        if (playSFX && clip != null)
        {
            sfxSource.PlayOneShot(clip);
        }
    }

    public void RestartBGM()
    {
        // Stopping first means turning music off silences it, and turning it on restarts the track
        // from the beginning.
        bgmSource.Stop();

        if (playBGM)
        {
            bgmSource.clip = bgm;
            bgmSource.Play();
        }
    }

    public void ToggleSound()
    {
        playSFX = !playSFX;
        // Music follows the effects flag, so the two never differ after a toggle.
        playBGM = playSFX;

        PlayerPrefsManager.SetBool(SaveKey, playSFX);

        RestartBGM();
    }
}
