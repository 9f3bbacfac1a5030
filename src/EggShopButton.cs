using UnityEngine;
using UnityEngine.EventSystems;

public class EggShopButton : MonoBehaviour, IPointerDownHandler
{
    public delegate void clickDelegate();

    public event clickDelegate onClick;

    public bool ShouldPurchase = false;
    public bool Unlocked = false;

    //references
    public UIHandler uiHandler;

    //egg rarity
    public Chicken.ChickenRarity EggRarity = Chicken.ChickenRarity.Common;

    public Color ButtonColor;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Listeners are notified before the lock check, so they hear every press, even on a locked
        // button.
        if (onClick != null) onClick();

        //if not unlocked
        if (!Unlocked) { return; }

        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);

        //if want to buy it
        if (ShouldPurchase)
        {
            //buy it!
            uiHandler.ChickenHandler.BuyEggFromRarity(EggRarity);

            //update values
            uiHandler.UpdateEggShopValues(uiHandler.selectedEgg);
            // Refreshes after buying so the shown values include this purchase; the values follow
            // the selected egg, not this button's rarity.
            uiHandler.UpdateEggCost();
        }
        //not purchase but selecting panel
        else
        {
            //update for new egg or purchase if already switched
            if (uiHandler.selectedEgg.EggRarity == EggRarity)
            {
                // A second press while this rarity's panel is selected buys.
                uiHandler.ChickenHandler.BuyEggFromRarity(EggRarity);
            }
            //not same
            else
            {
                uiHandler.SwitchEggPanel(EggRarity, ButtonColor);
            }
        }
    }
}
