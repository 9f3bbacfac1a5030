/*
 * A shop button that either switches between shop panels or, when bound to a building ID, opens
 * that building's item panel or starts placing it. Clicks made while dragging, or while the button
 * is locked, are ignored. Any onClick subscribers run before the click sound and the panel change.
 * When buyBuilding is set, cost and the one-of limit are checked against the building's
 * GameController.BaseBuildings entry before any current placement is stopped and a new one begins.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ShopPanelButton : MonoBehaviour, IPointerClickHandler
{
    public UIHandler uiHandler;
    public ConstructionHandler constructionHandler;

    public ShopPanelVars.ShopPanelType toPanelType;
    /// <summary>
    /// -1 means a navigation button; any other value indexes GameController.BaseBuildings.
    /// </summary>
    public int buildingToBuyID = -1;

    public bool buyBuilding;

    public bool Locked = true;

    public TextMeshProUGUI buildingName;
    public TextMeshProUGUI buildingCost;
    public ShopPanelButton infoButton;
    public Image buildingSprite;
    public Color thisButtonColor;

    public GameObject LockedObject;
    public TextMeshProUGUI LockedText;

    public delegate void clickDelegate();

    public event clickDelegate onClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        // A pointer release that ends a drag, such as scrolling the shop list, is not treated as a
        // click.
        if (eventData.dragging)
        {
            return;
        }

        if (Locked)
        {
            return;
        }

        if(onClick != null)
        {
            onClick();
        }

        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);

        if(buildingToBuyID == -1)
        {
            uiHandler.SwitchShopPanelFromEnum(toPanelType);
        }
        else
        {
            uiHandler.ShopPanelVariables.itemPanel.image.color = thisButtonColor;

            if (buyBuilding)
            {
                if(constructionHandler.gameController.BaseBuildings[buildingToBuyID].CurrCost > constructionHandler.gameController.CurrentCash)
                {
                    AlertManager.instance.ActivateWarningAlert("Not Enough Cash", "You don't have enough Cash to buy this!");
                    return;

                }

                // A building marked OneOf is refused once one already exists.
                if(constructionHandler.gameController.BaseBuildings[buildingToBuyID].OneOf)
                {
                    if(constructionHandler.gameController.BaseBuildings[buildingToBuyID].Amount > 0)
                    {
                        AlertManager.instance.ActivateWarningAlert("One Only", string.Format("You can only have one {0}", constructionHandler.gameController.BaseBuildings[buildingToBuyID].Name));
                        return;
                    }
                }

                if(constructionHandler.IsConstructing)
                {
                    constructionHandler.StopBuilding(true);
                }

                constructionHandler.StartBuilding(buildingToBuyID, fromShop: true);
            }
            else
            {
                uiHandler.SwitchShopPanelFromEnum(toPanelType, buildingToBuyID);
            }

            // Refused purchases return above, so the item panel is refreshed only after a
            // successful view or placement.
            uiHandler.UpdateItemPanel(buildingToBuyID);
        }
    }

    public void UnlockButton()
    {
        Locked = false;
        LockedObject.SetActive(false);
    }

    public void LockButton()
    {
        Locked = true;
        LockedObject.SetActive(true);
    }
}
