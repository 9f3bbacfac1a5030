using UnityEngine;
using TMPro;

/// <summary>
/// The ring around the selected building. It follows the building on screen and holds the
/// building's buttons, its quick info and, in construction mode, the edit buttons. It opens the
/// upgrade panel for the selection and shows the chick that has just hatched.
/// </summary>
public class InfoRingHandler : MonoBehaviour
{
    public UIHandler uIHandler;
    public InfoPanelInterface UpgradeInterface;
    public ChickenInfoPopup ChickInfoPopup;

    public Camera MainCamera;
    public RectTransform CanvasRect;
    public RectTransform Ring;
    public RectTransform ButtonHolder;
    public RectTransform QuickInfoHolder;
    public RectTransform EditHolder;
    public TextMeshProUGUI QuickInfoText;

    public Transform CurrentTarget;
    public Building SelectedBuilding;
    public BuildingInScene SelectedBuildingInScene;

    public bool ShowingRing;
    public bool ShowingInfoPanel;

    Vector2 ringPosition;

    void Update()
    {
        if (!ShowingRing)
            return;

        // Viewport (0..1) to a place about the canvas centre, as the construction UI does.
        Vector3 viewport = MainCamera.WorldToViewportPoint(CurrentTarget.position);
        ringPosition.x = (viewport.x - 0.5f) * CanvasRect.sizeDelta.x;
        ringPosition.y = (viewport.y - 0.5f) * CanvasRect.sizeDelta.y;
        Ring.localPosition = ringPosition;
    }

    public void AssignBuildingAsSelected(BuildingInScene building)
    {
        SelectedBuildingInScene = building;
        SelectedBuilding = building.thisBuilding;
        CurrentTarget = building.transform;
        QuickInfoText.text = SelectedBuilding.PublicFacingName;

        // In construction mode the building tapped becomes the one being edited; another one still
        // being edited is placed first, as leaving the mode places it.
        ConstructionHandler construction = ConstructionHandler.instance;
        if (construction.InConstructionMode && !(construction.IsConstructing && construction.CurrentBuildingObj == building.gameObject))
        {
            if (construction.IsConstructing)
            {
                if (construction.FromShop)
                    construction.StopBuilding(true);
                else
                    construction.StopBuildingEdit();
            }
            construction.StartBuildingEdit(building, SelectedBuilding, EditHolder);
        }

        // An open egg shop stays with the selection only while it is an incubator.
        if (uIHandler.EggShopOpen)
        {
            if (building.isIncubator)
                uIHandler.UpdateIncubatorPanel(building);
            else
                uIHandler.ToggleEggShop();
        }
    }

    public void ShowRing()
    {
        ShowingRing = true;
        Ring.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the selection too; the egg shop, which works on the selected incubator, closes.
    /// </summary>
    public void HideRing()
    {
        if (uIHandler.EggShopOpen)
            uIHandler.ToggleEggShop();

        ShowingRing = false;
        Ring.gameObject.SetActive(false);
        CurrentTarget = null;
        SelectedBuilding = null;
        SelectedBuildingInScene = null;
    }

    /// <summary>
    /// The ring's upgrade button.
    /// </summary>
    public void ShowInfoPanel()
    {
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
        UpgradeInterface.ShowPanel(SelectedBuilding);
        ShowingInfoPanel = true;
    }

    /// <summary>
    /// The ring's refill button: pays for the selected building's missing stock.
    /// </summary>
    public void RefillBuilding()
    {
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
        if (uIHandler.gameController.RefillBuilding(SelectedBuilding))
            SelectedBuildingInScene.HideResourceAlert();
        else
            AlertManager.instance.ActivateWarningAlert("Not Enough Cash", "You don't have enough Cash to refill this!");
    }

    /// <summary>
    /// Shows the new chick's name popup, then reports the hatch to its listeners (hatch alerts,
    /// chickens nearby).
    /// </summary>
    public void ShowHatchedEggInfo(Chicken chicken, ChickenAI chickenAI)
    {
        ChickInfoPopup.ShowPopup(chickenAI.transform, chicken.Name, chicken.Rarity);
        ChickenHandler.instance.FinishedHatchingChicken();
    }
}
