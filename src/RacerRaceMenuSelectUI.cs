/*
 * Shows one racer as a choice in the race menu's picker. AssignRacerInfo copies the name, stats
 * and rarity sprite of the racer at RacerID, and its chicken, into the card. SelectRacer reports
 * that racer to the race menu handler reached through the training center.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RacerRaceMenuSelectUI : MonoBehaviour
{
  public int RacerID;
  public TrainingCenter trainingCenter;
  public RaceMenuHandler raceMenuHandler;
  public GameObject QuestionMarks;
  public GameObject EmptySlotObject;
  public GameObject LockedSlotObject;

  public Image RacerImage;
  public TextMeshProUGUI RacerNameUI;
  public TextMeshProUGUI RacerRunUI;
  public TextMeshProUGUI RacerJumpUI;
  public TextMeshProUGUI RacerStaminaUI;

  private ChickenRacer _selectedRacer;
  private Chicken _selectedChicken;

  // Start is called before the first frame update
  void Start()
  {
    
  }

  // Update is called once per frame
  void Update()
  {
    
  }

  /// <summary>
  /// Goes through trainingCenter.raceMenuHandler rather than this card's own raceMenuHandler field.
  /// Both must therefore refer to the handler that is waiting for a pick.
  /// </summary>
  public void SelectRacer()
  {
      trainingCenter.raceMenuHandler.AssignRacer(RacerID);
  }

  /// <summary>
  /// Call this after RacerID is set. RacerID indexes Racers, and that racer's ChickenID indexes
  /// Chickens. The sprite comes from the rarity's image list at AssignedMaterialID. A rarity
  /// outside the three cases leaves the sprite unchanged.
  /// </summary>
  public void AssignRacerInfo()
  {
    _selectedRacer = trainingCenter.Racers[RacerID];
    _selectedChicken = trainingCenter.Chickens[_selectedRacer.ChickenID];

    RacerNameUI.text = _selectedChicken.Name;
    RacerRunUI.text = string.Format("{0}", _selectedRacer.Running.Level);
    RacerJumpUI.text = string.Format("{0}", _selectedRacer.Jumping.Level);
    RacerStaminaUI.text = string.Format("{0}", _selectedRacer.Stamina);
    RacerImage.color = Color.white;

    switch (_selectedChicken.Rarity)
        {
          case Chicken.ChickenRarity.Normal:
            RacerImage.sprite = trainingCenter.chickenMenu.normalImages[_selectedChicken.AssignedMaterialID];
            break;
          case Chicken.ChickenRarity.Rare:
            RacerImage.sprite = trainingCenter.chickenMenu.rareImages[_selectedChicken.AssignedMaterialID];
            break;
          case Chicken.ChickenRarity.Golden:
            RacerImage.sprite = trainingCenter.chickenMenu.goldenImages[_selectedChicken.AssignedMaterialID];
            break;
          default:
            break;
        }
  }
}
