/*
 * Fills one race-entry slot in the race menu. Pressing the slot passes its ID to the race menu
 * handler, which starts racer selection. RacerSelected then fills the slot from the training
 * center's racer and chicken lists.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RacerInRaceMenuUI : MonoBehaviour
{
  public int ID;
  public TrainingCenter trainingCenter;
  public RaceMenuHandler raceMenuHandler;
  public GameObject EmptySlotObject;

  public Image RacerImage;
  public TextMeshProUGUI RacerNameUI;
  public TextMeshProUGUI RacerRunUI;
  public TextMeshProUGUI RacerJumpUI;
  public TextMeshProUGUI RacerStaminaUI;
  private ChickenRacer _selectedRacer;
  private Chicken _selectedChicken;

  void Start()
  {

  }

  void Update()
  {
    
  }

  public void PressedRacerButton()
  {
    raceMenuHandler.StartSelectingRacer(ID);
  }

  /// <summary>
  /// The racer ID indexes trainingCenter.Racers, and that racer's ChickenID then indexes Chickens.
  /// The chicken gives the name and sprite, and the racer gives the stats. Racer ID 2 with
  /// ChickenID 5 shows Chickens[5]'s name with Racers[2]'s levels. The sprite list is chosen by
  /// rarity and indexed by AssignedMaterialID. Any other rarity keeps the current sprite.
  /// </summary>
  public void RacerSelected(int _racerID)
  {
    if(EmptySlotObject.activeSelf)
    {
      EmptySlotObject.SetActive(false);
    }

    _selectedRacer = trainingCenter.Racers[_racerID];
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
