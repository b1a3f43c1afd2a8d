/*
 * Adds buy-button shine and ghost-grid setup to the base pop-up's open and close.
 */
using Coffee.UIEffects;
using DataManager;
using Gameplay;
using UI;
using UnityEngine;

public class Visual2048Popup : Popup
{
    [SerializeField] private GridFormation grid;
    [SerializeField] private Transform blocksContainer;
    [SerializeField] private Transform ghostContainer;
    [SerializeField] private UIShiny buyButtonShiny;
    [SerializeField] private SlotFormation targetSlot;
    
    public void SetupGhosts()
    {
        grid.Formation(blocksContainer, ghostContainer, States.Lose);
    }

    public override void Open()
    {
        // The shine is refreshed on each open, on only when the IFF2048 component reports that
        // buying is possible.
        buyButtonShiny.enabled = GetComponent<IFF2048>().CanBuy();
        base.Open();
    }

    public override void Close()
    {
        // The count is read before base.Close lowers it, so it still includes this pop-up.
        if (PopupManager.instance.ModalCount <= 1) targetSlot.Clear();
        
        base.Close();
    }
}
