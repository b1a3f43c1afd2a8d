/*
 * Counts a UI image's fill down from full to empty over a set number of seconds and fires
 * onTimerComplete once when time runs out. Start registers the timer with the global IAP object so
 * it can pause, resume or restart it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using DG.Tweening;

public class RadialTimer : MonoBehaviour
{
    public Image image;
    public float timer = 5;
    private float _timer;
    private float m_savedTimer;
    public UnityEvent onTimerComplete; 
    void Awake()
    {
        _timer = timer;
    }
    
    void OnEnable()
    {
        timer = _timer;
        image.fillAmount = 1;
    }
    void Start()
    {
        Global.instance.IAP.m_radialTimer = this;
    }

    void Update()
    {
        if(timer > 0)
        {
            timer -= Time.deltaTime;
            if(timer > 0)
            {
            // With a 5 second duration and 2.5 seconds left, the fill is 0.5.
            image.fillAmount = timer / _timer;
            }
            else
            {
                onTimerComplete.Invoke();
            }
        }
    }


    public void DeactivateTimer()
    {
        m_savedTimer = timer;
        // Setting the timer to zero stops Update without firing onTimerComplete, and
        // ReactivateTimer resumes from the saved value.
        timer = 0;
    }

    public void Reinitialize()
    {
        timer = _timer;
        image.fillAmount = 1;
    }

    public void ReactivateTimer()
    {
        timer = m_savedTimer;
    }
}
