/*
 * Drives the race selection menu: tier tabs, a race info panel, racer slots and race start.
 * SwitchTier moves the chosen tier's race buttons into view and clears the slots. SetInfoToRace,
 * called from a RaceMenuButton, summarises a preset wave's opponents and sets how many chooks the
 * player must supply. StartSelectingRacer and AssignRacer fill one slot at a time, and StartRace
 * groups the filled slots into player teams for ChickenRaceLoader. The slot arrays, CurrentRace
 * and _amountOfPlayerChooks are shared across these steps, so a race has to be chosen before
 * racers are assigned and the race is started.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class RaceMenuHandler : MonoBehaviour
{
	public TrainingCenter trainingCenter;

	/// <summary>
	/// Runs parallel to RacerButtonSlots by index; an entry whose ID is -1 counts as an empty slot.
	/// </summary>
	public ChickenRacer[] AssignedRacers;
	public int AssignedRacerAmount;

	public RacerInRaceMenuUI[] RacerButtonSlots;

	public GameObject SelectRacerObject;
	public RacerRaceMenuSelectUI[] SelectRacerButtons;

	/// <summary>
	/// True only while the racer picker is open for a slot; every other step clears it.
	/// </summary>
	public bool SelectingRacer;

	public GameObject InfoPanel;
	public TextMeshProUGUI InfoTitle;
	public TextMeshProUGUI ChookRequireTitle;
	public TextMeshProUGUI StartRaceTitle;
	public TextMeshProUGUI StaminaLvlText;
	public TextMeshProUGUI RunLvlText;
	public TextMeshProUGUI JumpLvlText;
	public TextMeshProUGUI RaceTypeText;
	public TextMeshProUGUI RelayTeamText;
	public TextMeshProUGUI StartButtonText;

	public RaceMenuButton RaceButtonPrefab;
	/// <summary>
	/// The current tier's race buttons sit under RaceLayoutHolder; all others are parked under
	/// OffScreenUIHolder.
	/// </summary>
	public Transform RaceLayoutHolder;
	public Transform OffScreenUIHolder;

	public Button[] TierButtons;
	ColorBlock _tempColorBlock;
	public Color NormalButtonColor;
	public Color SelectedButtonColor;


	/// <summary>
	/// 1-based tier number; 0 means no tier is shown yet, so the first SwitchTier skips restoring a
	/// previous tab.
	/// </summary>
	[ReadOnly]
	public int CurrentTier = 0;

	/// <summary>
	/// -1 while no race is selected; otherwise an index into _wavePresets.waves.
	/// </summary>
	[ReadOnly]
	public int CurrentRace = -1;

	RaceMenuButton _selectedRaceMenuButton;

	public RaceWavePresets _wavePresets;

	/// <summary>
	/// The race buttons of one tier, built by CreateTierButtons.
	/// </summary>
	[System.Serializable]
	public struct TierRaceButtonStruct
	{
		public int Tier;
		public List<RaceMenuButton> RaceMenuButtons;

		public TierRaceButtonStruct (int _toTier, List<RaceMenuButton> _raceMenuButtons)
		{
			Tier = _toTier;
			RaceMenuButtons = _raceMenuButtons;
		}
	}

	/// <summary>
	/// SwitchTier indexes this by tier minus one, so entry k holds the buttons of waves whose
	/// raceTier is k.
	/// </summary>
	public List<TierRaceButtonStruct> TierRaceButtons;
	// Use this for initialization
	void Start ()
	{
		SwitchTier (1);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// A repeat of the current tier is ignored. Example: going from tier 2 to 3 gives the tab at
	/// index 1 the normal color and sends its buttons offscreen, then highlights index 2 and moves
	/// its buttons into the layout.
	/// </summary>
	public void SwitchTier (int toTier)
	{
		if(CurrentTier == toTier)
		{
			return;
		}

		SelectingRacer = false;

		if (CurrentTier > 0) {

			_tempColorBlock = TierButtons [CurrentTier - 1].colors;
			_tempColorBlock.normalColor = NormalButtonColor;
			TierButtons [CurrentTier - 1].colors = _tempColorBlock;

			for (int i = 0; i < TierRaceButtons [CurrentTier - 1].RaceMenuButtons.Count; i++) {
				// Parked buttons are reset to the holder's origin.
				TierRaceButtons [CurrentTier - 1].RaceMenuButtons [i].transform.parent = OffScreenUIHolder;
				TierRaceButtons [CurrentTier - 1].RaceMenuButtons [i].transform.localPosition = Vector3.zero;
			}
		}

		CurrentTier = toTier;

		_tempColorBlock = TierButtons [CurrentTier - 1].colors;
		_tempColorBlock.normalColor = SelectedButtonColor;
		TierButtons [CurrentTier - 1].colors = _tempColorBlock;

		for (int i = 0; i < TierRaceButtons[CurrentTier-1].RaceMenuButtons.Count; i++) {
			TierRaceButtons [CurrentTier-1].RaceMenuButtons [i].transform.parent = RaceLayoutHolder;
		}

		// Changing tier drops any racer selection. AssignedRacers must be at least as long as
		// RacerButtonSlots.
		for (int j = 0; j < RacerButtonSlots.Length; j++) {
			AssignedRacers[j] = new ChickenRacer();
			RacerButtonSlots [j].EmptySlotObject.SetActive (true);
			RacerButtonSlots [j].RacerImage.color = Color.black;
		}

		InfoPanel.SetActive (false);
		CurrentRace = -1;
	}

	/// <summary>
	/// A second click on the selected race is ignored. Otherwise the previous button is deselected,
	/// the new one highlighted, and the panel refilled from the wave preset.
	/// </summary>
	public void SetInfoToRace(int _raceID, RaceMenuButton _raceButton)
	{
		if(CurrentRace == _raceID)
		{
			return;
		}

		if(!InfoPanel.activeSelf)
		{
			InfoPanel.SetActive (true);
		}

		if (_selectedRaceMenuButton) {
			_selectedRaceMenuButton.ChangeColor (false);
		}

		SelectingRacer = false;

		_selectedRaceMenuButton = _raceButton;
		_selectedRaceMenuButton.ChangeColor (true);

		CurrentRace = _raceID;

		InfoTitle.text = string.Format ("Race {0} Info", CurrentRace);

		_averageRunLevel = 0;
		_averageJumpLevel = 0;

		_overallRunLevel = 0;
		_overallJumpLevel = 0;
		_amountOfOpponents = 0;

		_opponentTeams = _wavePresets.waves [_raceID].raceTeams;

		// Relay: every level entry of every opponent team is averaged and rounded up. Example: 6
		// entries whose running levels sum to 20 give 20/6 ≈ 3.33, shown as 4.
		if(_wavePresets.waves[_raceID].isRelay)
		{
			for (int i = 0; i < _opponentTeams.Count; i++) {
				for (int j = 0; j < _opponentTeams [i].levels.Count; j++) {
					_overallRunLevel += _opponentTeams [i].levels [j].runningLevel;
					_overallJumpLevel += _opponentTeams [i].levels [j].jumpingLevel;

					_amountOfOpponents++;
				}
			}

			_averageRunLevel = _overallRunLevel / _amountOfOpponents;
			_averageRunLevel = Mathf.Ceil (_averageRunLevel);

			_averageJumpLevel = _overallJumpLevel / _amountOfOpponents;
			_averageJumpLevel = Mathf.Ceil (_averageJumpLevel);

			// The player fills every lane for every lap, so 2 lanes × 3 laps needs 6 chooks.
			_amountOfPlayerChooks = _wavePresets.waves [_raceID].numberOfPlayerLanes * _wavePresets.waves [_raceID].relayLaps;

			ChookRequireTitle.text = string.Format ("Requires {0} Chooks", _amountOfPlayerChooks);

			RelayTeamText.enabled = true;
			RaceTypeText.text = string.Format ("{0} Team Relay", _wavePresets.waves [_raceID].numberOfPlayerLanes);
			RelayTeamText.text = string.Format ("{0} Chooks Per Team", _wavePresets.waves [_raceID].relayLaps);
		}

		/// Single Races
		else
		{
			// Single race: only each team's first level entry counts, and the sum is divided by
			// the wave's numOpponents rather than by the team count.
			for (int i = 0; i < _opponentTeams.Count; i++) {
				_overallRunLevel += _opponentTeams [i].levels [0].runningLevel;
				_overallJumpLevel += _opponentTeams [i].levels [0].jumpingLevel;

			}

			_amountOfOpponents = _wavePresets.waves [_raceID].numOpponents;

			_averageRunLevel = _overallRunLevel / _amountOfOpponents;
			_averageRunLevel = Mathf.Ceil (_averageRunLevel);

			_averageJumpLevel = _overallJumpLevel / _amountOfOpponents;
			_averageJumpLevel = Mathf.Ceil (_averageJumpLevel);

			RaceTypeText.text = string.Format ("{0} Chook Race", _wavePresets.waves [_raceID].numberOfPlayerLanes);

			_amountOfPlayerChooks = _wavePresets.waves [_raceID].numberOfPlayerLanes;

			if(_amountOfPlayerChooks > 1)
			{
				ChookRequireTitle.text = string.Format ("Requires {0} Chooks", _amountOfPlayerChooks);
			}
			else
			{
				ChookRequireTitle.text = "Requires 1 Chook";
			}

			RelayTeamText.enabled = false;

		}

		RunLvlText.text = string.Format ("Run Lvl {0}", _averageRunLevel);
		JumpLvlText.text = string.Format ("Jump Lvl {0}", _averageJumpLevel);

		// Slots that are visible are reset first, then only the first _amountOfPlayerChooks slots
		// stay shown. With the count reset to 0, the start text asks for the full number of
		// chooks.
		AssignedRacerAmount = 0;
		for(int i = 0; i < RacerButtonSlots.Length; i++)
		{
			AssignedRacers [i] = new ChickenRacer();
			if(RacerButtonSlots[i].gameObject.activeSelf)
			{
				RacerButtonSlots [i].EmptySlotObject.SetActive (true);
				RacerButtonSlots [i].RacerImage.color = Color.black;
			}
			RacerButtonSlots [i].gameObject.SetActive (i < _amountOfPlayerChooks);
		}

		if(AssignedRacerAmount == _amountOfPlayerChooks)
		{
			StartButtonText.text = "Start Race!";
		}
		else if(_amountOfPlayerChooks-AssignedRacerAmount == 1)
		{
			StartButtonText.text = string.Format ("Please Select 1 More Chook");
		}
		else
		{
			StartButtonText.text = string.Format ("Please Select {0} More Chooks", _amountOfPlayerChooks-AssignedRacerAmount);
		}
	}

	int _slotSelectingFor;
	/// <summary>
	/// Records which slot AssignRacer will fill, then refreshes the picker. The unlock state is
	/// read by button index, while the racer is looked up by the button's RacerID; a ChickenID of
	/// -1 shows that racer as empty.
	/// </summary>
	public void StartSelectingRacer(int _slotID)
	{
		_slotSelectingFor = _slotID;
		SelectingRacer = true;
		for (int i = 0; i < SelectRacerButtons.Length; i++) {
			if (trainingCenter.RacerUnlocks [i].Unlocked == 0) {
				SelectRacerButtons [i].LockedSlotObject.SetActive (true);
				SelectRacerButtons [i].RacerImage.color = Color.black;
				SelectRacerButtons [i].QuestionMarks.SetActive (true);
			} else {
				SelectRacerButtons [i].LockedSlotObject.SetActive (false);
				if (trainingCenter.Racers [SelectRacerButtons [i].RacerID].ChickenID == -1) {
					SelectRacerButtons [i].EmptySlotObject.SetActive (true);
					SelectRacerButtons [i].RacerImage.color = Color.black;
					SelectRacerButtons [i].QuestionMarks.SetActive (true);
				} else {
					SelectRacerButtons [i].EmptySlotObject.SetActive (false);
					SelectRacerButtons [i].QuestionMarks.SetActive (false);
					SelectRacerButtons [i].AssignRacerInfo ();
				}
			}
		}

		SelectRacerObject.SetActive (true);
	}

	/// <summary>
	/// An ID of -1 clears the slot being edited. Otherwise the first slot already holding this
	/// racer is emptied before assigning, so a racer occupies one slot. Example: racer 3 in slot 0
	/// picked for slot 2 empties slot 0 and fills slot 2. The racer ID is used directly as an index
	/// into trainingCenter.Racers.
	/// </summary>
	public void AssignRacer(int _racerID)
	{
		if(_racerID == -1)
		{
			AssignedRacers [_slotSelectingFor] = new ChickenRacer();
			if(RacerButtonSlots[_slotSelectingFor].gameObject.activeSelf)
			{
				RacerButtonSlots [_slotSelectingFor].EmptySlotObject.SetActive (true);
				RacerButtonSlots [_slotSelectingFor].RacerImage.color = Color.black;
			}
		}
		else
		{
			for(int i = 0; i < AssignedRacers.Length; i++)
			{
				if(AssignedRacers[i].ID != -1 && AssignedRacers[i].ID == _racerID)
				{
					if(RacerButtonSlots[i].gameObject.activeSelf)
					{
						RacerButtonSlots [i].EmptySlotObject.SetActive (true);
						RacerButtonSlots [i].RacerImage.color = Color.black;
					}
					AssignedRacers [i] = new ChickenRacer ();
					break;
				}
			}
			AssignedRacers [_slotSelectingFor] = trainingCenter.Racers [_racerID];
			RacerButtonSlots [_slotSelectingFor].RacerSelected (_racerID);
		}

		// Recounted from the array, so removals and replacements are both reflected in the start
		// text.
		AssignedRacerAmount = 0;
		for(int i = 0; i < AssignedRacers.Length;i++)
		{
			if (AssignedRacers [i].ID != -1) {
				AssignedRacerAmount++;
			}
		}

		if(AssignedRacerAmount == _amountOfPlayerChooks)
		{
			StartButtonText.text = "Start Race!";
		}
		else if(_amountOfPlayerChooks-AssignedRacerAmount == 1)
		{
			StartButtonText.text = string.Format ("Please Select 1 More Chook");
		}
		else
		{
			StartButtonText.text = string.Format ("Please Select {0} More Chooks", _amountOfPlayerChooks-AssignedRacerAmount);
		}

		SelectingRacer = false;
		SelectRacerObject.SetActive (false);
	}
	[SerializeField]
	List<RaceTeam> _playerTeams;
	/// <summary>
	/// Does nothing until the number of filled slots equals the required count. Reads CurrentRace
	/// as set by SetInfoToRace.
	/// </summary>
	public void StartRace()
	{
		if(AssignedRacerAmount != _amountOfPlayerChooks)
		{
			return;
		}

		int _listCounter = 0;

		_playerTeams = new List<RaceTeam> ();

		Chicken _tempChook;
		List<Material> _chooksMats = new List<Material> ();
		List<playerChookStats> _chooksStats = new List<playerChookStats> ();
		List<int> _stamina = new List<int> ();
		Material _tempMat;
		playerChookStats _tempStats;
		int _tempStam;
		if (_wavePresets.waves [CurrentRace].isRelay) {

			int _lapCounter = _wavePresets.waves [CurrentRace].relayLaps;

			_listCounter = 0;

			// One team is added per lane, and filled slots are split into teams of lapCounter
			// racers in slot order.
			for(int i = 0; i < _wavePresets.waves [CurrentRace].numberOfPlayerLanes; i ++)
			{
				_playerTeams.Add (new RaceTeam ());
			}

			// Example: 2 lanes, 3 laps, 6 filled slots. The first three go to team 0; at the
			// fourth, team 0 holds 3 materials, so the counter moves to team 1 with fresh lists
			// and the rest go there.
			for(int i = 0; i < AssignedRacers.Length; i++)
			{
				// Checks if racer slot is filled
				if(AssignedRacers[i].ID != -1)
				{
					// Creates a new team if it doesn't exist
					if(_playerTeams[_listCounter] == null)
					{
						_playerTeams [_listCounter] = new RaceTeam ();
					}


					// Checks if the amount of racers in team is filled
					if(_playerTeams[_listCounter].chooksMats.Count >= _lapCounter)
					{
						_listCounter++;
						_chooksMats = new List<Material> ();
						_chooksStats = new List<playerChookStats> ();
						_stamina = new List<int> ();
					}
					
					// Creates a new team if it doesn't exist
					if(_playerTeams[_listCounter] == null)
					{
						_playerTeams [_listCounter] = new RaceTeam ();
					}

					// Getting the assigned chooks info
					_tempChook = trainingCenter.Chickens [AssignedRacers [i].ChickenID];
					// An unknown rarity gives a null material.
					switch (_tempChook.Rarity) {
					case Chicken.ChickenRarity.Normal:
						_tempMat = trainingCenter.NormalMaterials [_tempChook.AssignedMaterialID];
						break;
					case Chicken.ChickenRarity.Rare:
						_tempMat = trainingCenter.RareMaterials [_tempChook.AssignedMaterialID];
						break;
					case Chicken.ChickenRarity.Golden:
						_tempMat = trainingCenter.GoldenMaterials [_tempChook.AssignedMaterialID];
						break;
					default:
						_tempMat = null;
						break;
					}
					// Stats carry the running, flapping and jumping levels and the chook's name.
					_tempStats = new playerChookStats (AssignedRacers [i].Running.Level, AssignedRacers [i].Flapping.Level, AssignedRacers [i].Jumping.Level, 0, _tempChook.Name);
					_tempStam = AssignedRacers [i].Stamina;

					// And assigning those infos

					_chooksMats.Add (_tempMat);
					_chooksStats.Add (_tempStats);
					_stamina.Add (_tempStam);
					// Each team's three fields point at the running lists. These are replaced when
					// moving to the next team, so earlier teams keep their own.
					_playerTeams[_listCounter].chooksMats = _chooksMats;
					_playerTeams[_listCounter].levels = _chooksStats;
					_playerTeams[_listCounter].stamina = _stamina;

				}
			}

		} 

		// Checks each assigned racer spot
		else {
			for (int i = 0; i < AssignedRacers.Length; i++) {

				// Checks if the amount of racers in team is filled
				if (_playerTeams.Count == _amountOfPlayerChooks) {
					break;
				}

				// Checks if racer slot is filled
				if (AssignedRacers [i].ID != -1) {
					_chooksMats = new List<Material> ();
					_chooksStats = new List<playerChookStats> ();
					_stamina = new List<int> ();
					// Getting the assigned chooks info
					_tempChook = trainingCenter.Chickens [AssignedRacers [i].ChickenID];
					switch (_tempChook.Rarity) {
					case Chicken.ChickenRarity.Normal:
						_tempMat = trainingCenter.NormalMaterials [_tempChook.AssignedMaterialID];
						break;
					case Chicken.ChickenRarity.Rare:
						_tempMat = trainingCenter.RareMaterials [_tempChook.AssignedMaterialID];
						break;
					case Chicken.ChickenRarity.Golden:
						_tempMat = trainingCenter.GoldenMaterials [_tempChook.AssignedMaterialID];
						break;
					default:
						_tempMat = null;
						break;
					}
					_tempStats = new playerChookStats (AssignedRacers [i].Running.Level, AssignedRacers [i].Flapping.Level, AssignedRacers [i].Jumping.Level, 0, _tempChook.Name);
					_tempStam = AssignedRacers [i].Stamina;

					// And assigning those infos
					_chooksMats.Add (_tempMat);
					_chooksStats.Add (_tempStats);
					_stamina.Add (_tempStam);
					// Fresh lists on every pass, so each team keeps its own racer.
					_playerTeams.Add (new RaceTeam (_chooksMats, _chooksStats, _stamina));

				}
			}

		}
		ChickenRaceLoader.instance.LoadRace (CurrentRace, _playerTeams.ToArray (), false);
	}

	/// <summary>
	/// Odin Inspector's Button attribute exposes this in the inspector. It rebuilds the list for
	/// tiers 0–3, instantiating one button per wave of each tier under OffScreenUIHolder. Each
	/// button is labelled, named and wired to this handler for SwitchTier to show later.
	/// </summary>
	[Button]
	public void CreateTierButtons()
	{
		TierRaceButtons = new List<TierRaceButtonStruct> ();

		for(int i = 0; i < 4; i++ )
		{
			TierRaceButtons.Add (new TierRaceButtonStruct (i, new List<RaceMenuButton> ()));
			for (int j = 0; j < _wavePresets.waves.Count; j++) {
				if (_wavePresets.waves [j].raceTier == i) {
					_createdButton = Instantiate (RaceButtonPrefab, Vector3.zero, Quaternion.identity, OffScreenUIHolder);
					_createdButton.AssignToRace (_wavePresets.waves [j]);
					_createdButton.name = string.Format ("Race {0} Button", _wavePresets.waves [j].raceId);
					_createdButton.raceMenuHandler = this;
					TierRaceButtons [i].RaceMenuButtons.Add (_createdButton);
				}
			}
		}
	}

	RaceMenuButton _createdButton;

	/// <summary>
	/// Opponent teams of the selected wave, read by SetInfoToRace.
	/// </summary>
	List<RaceTeam> _opponentTeams;

	/// <summary>
	/// Floats, so the averages keep fractions before Mathf.Ceil rounds them up.
	/// </summary>
	float _overallRunLevel;
	float _overallJumpLevel;
	float _averageRunLevel;
	float _averageJumpLevel;

	float _amountOfOpponents;
	/// <summary>
	/// Required player chooks for the selected race, shared by SetInfoToRace, AssignRacer and
	/// StartRace.
	/// </summary>
	float _amountOfPlayerChooks;


}
