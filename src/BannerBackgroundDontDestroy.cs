/*
 * Keeps the first banner background object alive across scene loads and destroys any later copy,
 * so only one ever exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BannerBackgroundDontDestroy : MonoBehaviour
{
    static BannerBackgroundDontDestroy _instance;

    void Awake()
    {
        if (_instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
     
        _instance = this;
        DontDestroyOnLoad(this);
    }
}
