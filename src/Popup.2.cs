/*
 * Opens and closes a pop-up by chaining its configured tween steps and then showing or hiding it,
 * while keeping the manager's shared modal count in step. Open raises the count only after the
 * show command has run, and Close lowers it after hiding. When the count falls to zero or below,
 * Close asks the manager to hide the background blur. Every tween is tagged with the object's name
 * as its id.
 */
using Abu.Tweening;
using DG.Tweening;
using Gameplay;
using UI;
using UnityEngine;

public class Popup : BasePresenter
{
    public PopupType type;
    public bool openOnStart;
    public AnimationData animationOpen;
    public AnimationData animationClose;

    void Start()
    {
        if(openOnStart)
            Open();
    }

    public virtual void Open()
    {
        SoundManager.PlaySound(Clips.ShowPopup);
        Animations anim = new Animations();
        // With no open steps the pop-up is shown and counted at once; Close has no such shortcut
        // and always runs its final step through the sequence.
        if (animationOpen.steps.Count == 0)
        {
            UseCommand(new ShowCommand());
            PopupManager.instance.IncreaseModalCount();
            return;
        }
        
        // The foreach variable is fresh in each iteration, so each queued lambda animates its own
        // step.
        foreach(var step in animationOpen.steps)
            anim.AddStep(() => step.target.Animate(step.position).SetDelay(step.delay).SetId(name).OnStart(step.onStart).OnComplete(step.onComplete));
        
        anim.AddStep(() => UseCommand(new ShowCommand()));
        anim.AddStep(() => PopupManager.instance.IncreaseModalCount());
        anim.Start();
    }
    
    public virtual void Close()
    {
        Animations anim = new Animations();
        foreach(var step in animationClose.steps)
            anim.AddStep(() => step.target.Animate(step.position).SetDelay(step.delay).SetId(name).OnStart(step.onStart).OnComplete(step.onComplete));

        anim.AddStep(() => 
        {
            UseCommand(new HideCommand());
            PopupManager.instance.IncreaseModalCount(-1);
            // Using <= rather than == means a count pushed below zero still hides the blur.
            if (PopupManager.instance.ModalCount <= 0)
                PopupManager.instance.Close();
        });
        
        anim.Start();
    }

    public void SetAsFirst() =>
        transform.SetAsFirstSibling();
}
