using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InfoPanelInterface : MonoBehaviour {
	public Vector3 onScreenPosition;		/*!<The on screen position of this object*/
	public Image PanelImage;				/*!<A reference to the image of this panel interface*/
	public bool isOpen;						/*!<Whether or not this panel is open*/

	//Texts
	public TextMeshProUGUI nameText; 		/*!<A reference to the building name text*/
	public TextMeshProUGUI levelText;		/*!<A Reference to the building level text*/
	public TextMeshProUGUI costText;		/*!<A reference to the building cost text*/

	//Defaults
	public GameObject levelDivider;					/*!<A reference to the level divider object*/
	//CurrentStats
	public GameObject currChickenHolder; 			/*!<A reference to the current chicken holder*/
	public GameObject maxChickenHolder;				/*!<A reference to the max chickens holder*/
	public GameObject foodHolder;					/*!<A reference to the food holder*/
	public GameObject waterHolder;					/*!<A reference to the water holder*/
	public GameObject happinessHolder;				/*!<A reference to the happiness holder*/
	public GameObject incubatorSpeedHolder;			/*!<A reference to the incubator speed holder*/
	public GameObject eggStorageHolder;				/*!<A reference to the egg storage holder*/
	public GameObject eggQualityHolder;				/*!<A reference to the egg quality holder*/
	//NextLevelStats
	public GameObject levelMaxChickenHolder;		/*!<A reference to the level max chickens holder*/
	public GameObject levelFoodHolder;				/*!<A reference to the level food holder*/
	public GameObject levelWaterHolder;				/*!<A reference to the level water holder*/
	public GameObject levelHappinessHolder;			/*!<A reference to the level happiness holder*/
	public GameObject levelIncubatorSpeedHolder;	/*!<A reference to the level incubator speed holder*/
	public GameObject levelEggStorageHolder;		/*!<A reference to the level egg storage holder*/
	public GameObject levelEggQualityHolder;		/*!<A reference to the level egg quality holder*/

	//CurrentText
	public TextMeshProUGUI currChickensText;		/*!<A reference to the current chickens text*/
	public TextMeshProUGUI maxChickensCurrText;		/*!<A reference to the max chickens current text*/
	public TextMeshProUGUI maxChickensToText;		/*!<A referneec to the max chickens to text*/
	public TextMeshProUGUI foodCurrText;			/*!<A reference to the food current text*/
	public TextMeshProUGUI foodToText;				/*!<A reference to the food to text*/
	public TextMeshProUGUI waterCurrText;			/*!<A reference to the water current text*/
	public TextMeshProUGUI waterToText;				/*!<A reference to the water to text*/
	public TextMeshProUGUI happinessCurrText;		/*!<A reference to the happiness current text*/
	public TextMeshProUGUI happinessToText;			/*!<A reference to the happiness to text*/
	public TextMeshProUGUI incubatorSpeedCurText;	/*!<A reference to the incubator speed current text*/
	public TextMeshProUGUI incubatorSpeedToText;	/*!<A reference to the incubator speed to text*/
	public TextMeshProUGUI eggStorageCurrText;		/*!<A reference to the egg storage current text*/
	public TextMeshProUGUI eggStorageToText;		/*!<A reference to the egg storage to text*/
	public TextMeshProUGUI eggQualityCurrText;		/*!<A reference to the egg quality current text*/
	public TextMeshProUGUI eggQualityToText;		/*!<A reference to the egg quality to text*/

	//References
	public InfoPanelButton panelButton;				/*!<A reference to this panels button*/
	public InfoRingHandler ringHandler;				/*!<A reference to the info ring handler*/
	public ChickenHandler chickenHandler;			/*!<A reference to the chicken handler*/

	public TransitionManager transitionManager;		/*!<A reference to the transition manager in the scene*/

	//Functions
	// Use this for initialization
	void Start () {

	}

	/*! \brief This will show a panel for a given building 
	*/
	public void ShowPanel(Building buildingToUpgrade) {
		// When already open, the panel just refreshes for the new building so the slide-in
		// transition is not played twice.
		if (isOpen) {
			UpdateUpgradeInfo (buildingToUpgrade);
			return;
		}

		isOpen = true;

		transitionManager.BeginTransition(this.transform, TransitionManager.TransType.Parallel, TransitionManager.InOut.In, true, true, transitionManager.LerpSpeed);

		UpdateUpgradeInfo (buildingToUpgrade);
		// Needed even though UpdateUpgradeInfo sets it, because that method skips the assignment
		// for a building at max level.
		panelButton.buildingToUpgrade = buildingToUpgrade;
	}

	/*! \brief This will update the upgrade info for the current building
		
		\param[in]	buildingToUpgrade	This is a copy of the current building that will be upgrading
	*/
	public void UpdateUpgradeInfo(Building buildingToUpgrade) {
		panelButton.gameObject.SetActive(true);

		// At max level the upgrade button is hidden and the cost shows "Max LVL" instead of a
		// price.
		if (buildingToUpgrade.CurrLevel >= buildingToUpgrade.MaxLevel) {
			panelButton.gameObject.SetActive(false);
			costText.text = "Max LVL";
		}
		else {
			panelButton.buildingToUpgrade = buildingToUpgrade;
			costText.text = GameController.FormatNumber (buildingToUpgrade.LevelCurrCost);
		}

		nameText.text = buildingToUpgrade.PublicFacingName;

		// Multiplier buildings show their multiplier amount as the level rather than CurrLevel.
		if (buildingToUpgrade.Multiplier.UseMulti) {
			levelText.text = "LVL." + buildingToUpgrade.Multiplier.MultiAmount;
		} else {
			levelText.text = "LVL." + buildingToUpgrade.CurrLevel;
		}

		DisplayCurrentStats (buildingToUpgrade);

		// Next-level stats appear only while another level exists; at max level the column and
		// divider are hidden.
		if (buildingToUpgrade.CurrLevel < buildingToUpgrade.MaxLevel) {
			DisplayLevelStats (buildingToUpgrade);
		} else {
			HideLevelStats();
		}
	}

	/*! \brief This will display the stats at the current level of a given building

		\details This is mostly a huge amount of ifs to check if it gives the given resource then display the info if it does

		\param[in]	buildingToUpgrade	This is a copy of the building the player is going to upgrade
	*/
	public void DisplayCurrentStats(Building buildingToUpgrade) {
		// Every holder is switched off first so stats from the previously shown building never
		// linger when the new one gives fewer resources.
		currChickenHolder.SetActive (false);
		maxChickenHolder.SetActive (false);
		foodHolder.SetActive (false);
		waterHolder.SetActive (false);
		happinessHolder.SetActive (false);
		incubatorSpeedHolder.SetActive (false);
		eggStorageHolder.SetActive (false);
		eggQualityHolder.SetActive (false);

		levelDivider.SetActive (false);

		if (buildingToUpgrade.DoesGive (Building.GiveType.Space)) {
			currChickenHolder.SetActive (true);
			currChickensText.text = buildingToUpgrade.UsedAmountOf (Building.GiveType.Space).ToString();

			maxChickenHolder.SetActive (true);
			maxChickensCurrText.text = buildingToUpgrade.GiveAmountOf (Building.GiveType.Space).ToString();
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.Food)) {
			foodHolder.SetActive (true);
			foodCurrText.text = buildingToUpgrade.GiveAmountOf (Building.GiveType.Food).ToString();
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.Water)) {
			waterHolder.SetActive (true);
			waterCurrText.text = buildingToUpgrade.GiveAmountOf (Building.GiveType.Water).ToString();
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.Happiness)) {
			happinessHolder.SetActive (true);
			happinessCurrText.text = buildingToUpgrade.GiveAmountOf (Building.GiveType.Happiness).ToString();
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.Incubation)) {
			// For incubation buildings below max level this overwrites the level cost written
			// earlier with the multiplier cost, matching what the button charges.
			if (buildingToUpgrade.CurrLevel < buildingToUpgrade.MaxLevel) {
				costText.text = GameController.FormatNumber(buildingToUpgrade.Multiplier.MultiCurrCost);
			}
			incubatorSpeedHolder.SetActive (true);
			incubatorSpeedCurText.text = buildingToUpgrade.Multiplier.Multi.ToString();
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.EggStorage)) {
			eggStorageHolder.SetActive (true);
			eggStorageCurrText.text = GameController.FormatNumberNoCash(buildingToUpgrade.GiveAmountOf (Building.GiveType.EggStorage));
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.EggQuality)) {
			eggQualityHolder.SetActive (true);
			eggQualityCurrText.text = buildingToUpgrade.GiveAmountOfFloat (Building.GiveType.EggQuality).ToString();
		}
	}

	/*! \brief This will display the increase of the stat the player is going to upgrade

		\details We do check to see if the current building is the max level and the building we are upgrading is the max level. This means we don't show stat holders that we don't need.

		\param[in]	buildingToUpgrade	This is a copy of the building we are going to upgrade next level
	*/
	public void DisplayLevelStats(Building buildingToUpgrade) {
		//Turn Off level info first
		HideLevelStats ();

		levelDivider.SetActive (true);

		if (buildingToUpgrade.DoesGive (Building.GiveType.Space)) {
			// Space stops growing either at the building's max level or at the Space give entry's
			// own max level, whichever is reached first.
			if (buildingToUpgrade.CurrLevel >= buildingToUpgrade.MaxLevel || buildingToUpgrade.CurrLevel >= buildingToUpgrade.GrabGiveClass(Building.GiveType.Space).MaxLevel) {
				levelMaxChickenHolder.SetActive (false);
			}
			else {
				levelMaxChickenHolder.SetActive (true);
				// The preview is current amount plus per-level gain, e.g. 20 space with a gain of
				// 5 shows 25.
				maxChickensToText.text = (buildingToUpgrade.GiveAmountOf (Building.GiveType.Space) + buildingToUpgrade.LevelAmountOf(Building.GiveType.Space)).ToString();
			}
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.Food)) {
			levelFoodHolder.SetActive (true);
			foodToText.text = (buildingToUpgrade.GiveAmountOf (Building.GiveType.Food) + buildingToUpgrade.LevelAmountOf(Building.GiveType.Food)).ToString();
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.Water)) {
			levelWaterHolder.SetActive (true);
			waterToText.text = (buildingToUpgrade.GiveAmountOf(Building.GiveType.Water) + buildingToUpgrade.LevelAmountOf(Building.GiveType.Water)).ToString();
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.Happiness)) {
			levelHappinessHolder.SetActive (true);
			happinessToText.text = (buildingToUpgrade.GiveAmountOf(Building.GiveType.Happiness) + buildingToUpgrade.LevelAmountOf(Building.GiveType.Happiness)).ToString();
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.Incubation)) {
			costText.text = GameController.FormatNumber(buildingToUpgrade.Multiplier.MultiCurrCost);
			levelIncubatorSpeedHolder.SetActive (true);
			incubatorSpeedToText.text = (buildingToUpgrade.Multiplier.Multi + buildingToUpgrade.Multiplier.MultiIncreaseAmount).ToString();
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.EggStorage)) {
			levelEggStorageHolder.SetActive (true);
			eggStorageToText.text = (buildingToUpgrade.GiveAmountOf(Building.GiveType.EggStorage) + buildingToUpgrade.LevelAmountOf(Building.GiveType.EggStorage)).ToString();
		}

		if (buildingToUpgrade.DoesGive (Building.GiveType.EggQuality)) {
			levelEggQualityHolder.SetActive (true);
			eggQualityToText.text = (buildingToUpgrade.GiveAmountOfFloat(Building.GiveType.EggQuality) + buildingToUpgrade.LevelAmountOf(Building.GiveType.EggQuality)).ToString();
		}

		//Extra for giving max level time
		if (buildingToUpgrade.CurrLevel + 1 >= buildingToUpgrade.MaxLevel && buildingToUpgrade.GiveMaxLevelBonus) {
			switch (buildingToUpgrade.MaxLevelBonus.Type) {
				case Building.GiveType.Space:
					// If the regular preview is showing, the bonus is added on top of it; e.g. 20
					// current, 5 per level and a bonus of 10 shows 35.
					if (levelMaxChickenHolder.activeSelf) {
						maxChickensToText.text = (buildingToUpgrade.GiveAmountOf (Building.GiveType.Space) + buildingToUpgrade.LevelAmountOf(Building.GiveType.Space) + buildingToUpgrade.MaxLevelBonus.GiveAmount).ToString();
					}
					else {
						// Here Space had hit its own cap, so the bonus is added to the current
						// amount only without the per-level gain.
						levelMaxChickenHolder.SetActive (true);
						maxChickensToText.text = (buildingToUpgrade.GiveAmountOf (Building.GiveType.Space) + buildingToUpgrade.MaxLevelBonus.GiveAmount).ToString();
					}
					break;
				case Building.GiveType.Food:
					if (levelFoodHolder.activeSelf) {
						foodToText.text = (buildingToUpgrade.MaxLevelBonus.GiveAmount + buildingToUpgrade.GiveAmountOf(Building.GiveType.Food) + buildingToUpgrade.LevelAmountOf(Building.GiveType.Food)).ToString();
					}
					else {
						levelFoodHolder.SetActive (true);
						// A hidden holder means the building does not give this resource yet, so
						// only the bonus amount is shown.
						foodToText.text = buildingToUpgrade.MaxLevelBonus.GiveAmount.ToString();
					}
					break;
				case Building.GiveType.Water:
					if (levelWaterHolder.activeSelf) {
						waterToText.text = (buildingToUpgrade.MaxLevelBonus.GiveAmount + buildingToUpgrade.GiveAmountOf(Building.GiveType.Water) + buildingToUpgrade.LevelAmountOf(Building.GiveType.Water)).ToString();
					}
					else {
						levelWaterHolder.SetActive (true);
						waterToText.text = buildingToUpgrade.MaxLevelBonus.GiveAmount.ToString();
					}
					break;
				case Building.GiveType.Happiness:
					if (levelHappinessHolder.activeSelf) {
						happinessToText.text = (buildingToUpgrade.MaxLevelBonus.GiveAmount + buildingToUpgrade.GiveAmountOf(Building.GiveType.Happiness) + buildingToUpgrade.LevelAmountOf(Building.GiveType.Happiness)).ToString();
					}
					else {
						levelHappinessHolder.SetActive (true);
						happinessToText.text = buildingToUpgrade.MaxLevelBonus.GiveAmount.ToString();
					}
					break;
				case Building.GiveType.Incubation:
					break;
				case Building.GiveType.EggStorage:
					if (levelEggStorageHolder.activeSelf) {
						eggStorageToText.text = GameController.FormatNumberNoCash(buildingToUpgrade.MaxLevelBonus.GiveAmount + buildingToUpgrade.GiveAmountOf(Building.GiveType.EggStorage) + buildingToUpgrade.LevelAmountOf(Building.GiveType.EggStorage));
					}
					else {
						levelEggStorageHolder.SetActive (true);
						eggStorageToText.text = buildingToUpgrade.MaxLevelBonus.GiveAmount.ToString();
					}
					break;
				case Building.GiveType.Nothing:
					break;
				case Building.GiveType.EggQuality:
					if (levelEggQualityHolder.activeSelf) {
						// Egg quality uses the float bonus amount, unlike the other types which
						// use the integer GiveAmount.
						eggQualityToText.text = (buildingToUpgrade.MaxLevelBonus.FloatGiveAmount + buildingToUpgrade.GiveAmountOfFloat(Building.GiveType.EggQuality) + buildingToUpgrade.LevelAmountOf(Building.GiveType.EggQuality)).ToString();
					}
					else {
						levelEggQualityHolder.SetActive (true);
						eggQualityToText.text = buildingToUpgrade.MaxLevelBonus.FloatGiveAmount.ToString();
					}
					break;
			}
		}
	}

	/*! \brief This will set all the next stat holders to false so we don't show the next level stats

		//There is a lot to hide, but at least its easy to understand
	*/
	public void HideLevelStats() {
		// This hides only the next-level column; the current-stat holders are left as they are.
		levelDivider.SetActive (false);
		levelMaxChickenHolder.SetActive (false);
		levelFoodHolder.SetActive (false);
		levelWaterHolder.SetActive (false);
		levelHappinessHolder.SetActive (false);
		levelIncubatorSpeedHolder.SetActive (false);
		levelEggStorageHolder.SetActive (false);
		levelEggQualityHolder.SetActive (false);
	}

	/*! \brief This will hide the info having the panel	
	*/
	public void HidePanel() {
		isOpen = false;

		// When the shop or farm info panel is open, the panel is queued with the previous lerps
		// instead of sliding out over them.
		if (!ringHandler.uIHandler.ShopPanelOpen && !ringHandler.uIHandler.FarmInfoPanelOpen) {
			transitionManager.BeginTransition (this.transform, TransitionManager.TransType.Parallel, TransitionManager.InOut.Out, false, false, transitionManager.LerpSpeed);
		}
		else {
			transitionManager.AddItemToPrevLerps (this.transform);
		}

		currChickenHolder.SetActive (false);
		maxChickenHolder.SetActive (false);
		foodHolder.SetActive (false);
		waterHolder.SetActive (false);
		happinessHolder.SetActive (false);
		incubatorSpeedHolder.SetActive (false);
		eggStorageHolder.SetActive (false);
		eggQualityHolder.SetActive (false);

		HideLevelStats ();

		// Cleared last so the ring handler knows the info panel is no longer showing once hiding
		// is done.
		ringHandler.ShowingInfoPanel = false;
	}
}
