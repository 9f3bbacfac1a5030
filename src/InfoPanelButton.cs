using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InfoPanelButton : MonoBehaviour, IPointerDownHandler {
	public InfoPanelObject panelObject; 	/*!<A reference to this buttons owning Info Panel*/
	public Building buildingToUpgrade;		/*!<A reference to the building this button will upgrade*/

	/*! \brief	This is called when the button is clicked

	 	This will upgrade the selected building based on if it has incubation or not.
	*/
	public void OnPointerDown(PointerEventData eventData) {	
		AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);

		// Incubation buildings are paid for through the multiplier cost and upgrade path; all
		// other buildings use the level cost.
		if (buildingToUpgrade.DoesGive(Building.GiveType.Incubation)) {
			// The cash check here only gates the call; the actual spending happens inside the game
			// controller's upgrade method.
			if (panelObject.gameController.CurrentCash >= buildingToUpgrade.Multiplier.MultiCurrCost) {
				panelObject.gameController.UpgradeBuildingMulti(buildingToUpgrade);
				panelObject.UpdateUpgradeInfo(buildingToUpgrade);
			} else {
				AlertManager.instance.ActivateWarningAlert("Not Enough Cash", "You don't have enough Cash to upgrade this!");
			}
		} else {
			if (panelObject.gameController.CurrentCash >= buildingToUpgrade.LevelCurrCost) {
				panelObject.gameController.UpgradeBuilding(buildingToUpgrade);
				panelObject.UpdateUpgradeInfo(buildingToUpgrade);
				// Only the level-upgrade path clears the resource alert on the building selected
				// in the ring handler.
				panelObject.ringHandler.SelectedBuildingInScene.HideResourceAlert();
			} else {
				AlertManager.instance.ActivateWarningAlert("Not Enough Cash", "You don't have enough Cash to upgrade this!");
			}
		}
	}
}
