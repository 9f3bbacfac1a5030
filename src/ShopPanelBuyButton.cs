/*
 * Starts placing buildingToBuy on pointer down when the cash covers its
 * GameController.BaseBuildings entry; otherwise it shows a cash warning. The click sound plays
 * either way. There is no lock, drag or one-of check here.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShopPanelBuyButton : MonoBehaviour, IPointerDownHandler
{
    public Building buildingToBuy;
    public GameController gameController;
    public ConstructionHandler constructionHandler;

    public void OnPointerDown(PointerEventData eventData)
    {
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);

        if(gameController.BaseBuildings[buildingToBuy.ID].CurrCost > gameController.CurrentCash)
        {
            AlertManager.instance.ActivateWarningAlert("Not Enough Cash", "You don't have enough Cash to buy this!");
            return;
        }

        constructionHandler.StartBuilding(buildingToBuy.ID, true);
    }    
}
