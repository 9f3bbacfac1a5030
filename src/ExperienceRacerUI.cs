/*
 * Animates one racer's post-race reward on a results card: either a stamina gain capped by the
 * selected feed, or experience in the stat being levelled, possibly across several level-ups.
 * StartUpdating reads the racer and chicken from the shared ExperiencePanelHandler, fills the
 * card, applies the gain to the racer and arms a two-second animation. Update then moves the bar
 * and text each frame until that time has passed, and finally shows the stat's stored values. For
 * level-ups the two seconds are split into equal segments, and SetUpNewLerps starts each next
 * segment. Experience is shown per level, restarting at 0 after each level-up.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ExperienceRacerUI : MonoBehaviour
{

	public ExperiencePanelHandler experiencePanel;
	public int RacerID;
	public TextMeshProUGUI NameText;
	public TextMeshProUGUI CurrentStatLevelText;
	public TextMeshProUGUI ExperienceGainedText;
	public TextMeshProUGUI ExperiencePercentageText;

	public Image ChookImage;

	public Image StatImage;
	public Image ExperiencePercentageImage;

	ChickenRacer _racer;

	Chicken _chicken;

	/// <summary>
	/// The stat object being levelled. StartUpdating reads it again after the racer's XP is
	/// updated, so the final display in Update shows the values after the gain.
	/// </summary>
	RacerStat _stat;

	FeedClass _feed;
	/// <summary>
	/// _currPercentage is the bar's fill fraction, current XP divided by the XP needed for the
	/// level on screen.
	/// </summary>
	float _currPercentage;
	float _fromPercentage;
	float _toPercentage;
	float _overflowPercentage;

	/// <summary>
	/// Times are in Time.time seconds: _initialLerpTime is when the current segment started,
	/// _lerpTimer when the whole animation ends, and _segmentedLerpTimer when the current level
	/// segment ends.
	/// </summary>
	float _initialLerpTime;
	float _lerpTimer;
	float _segmentedLerpTimer;
	float _lerpPercentage;

	/// <summary>
	/// The bar counts from _fromEXP to _toEXP out of _neededEXP for the level on screen.
	/// _leftOverEXP is the XP left in the final level, as reported by HowManyLevels. In stamina
	/// mode _fromEXP and _toEXP hold stamina values instead.
	/// </summary>
	uint _gainedEXP;
	uint _currEXP;
	uint _fromEXP;
	uint _toEXP;
	uint _leftOverEXP;
	uint _neededEXP;

	int _initialLevel;
	int _levelsGained;

	/// <summary>
	/// _levelsCountdown starts at _levelsGained and drops per finished segment; _levelsCountup is
	/// how many levels past _initialLevel the display has reached.
	/// </summary>
	int _levelsCountdown;
	int _levelsCountup;

	/// <summary>
	/// Set at the end of StartUpdating and cleared by Update once the animation time is over; while
	/// false, Update does nothing.
	/// </summary>
	bool _isUpdating;

	// Use this for initialization
	void Start ()
	{
		// StartUpdating reads experiencePanel, so the panel must be found before the first
		// StartUpdating call.
		if (!experiencePanel) {
			experiencePanel = FindObjectOfType<ExperiencePanelHandler> ();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (!_isUpdating) {
			return;
		}

		// Animated phase until _lerpTimer; after that the else branch writes the final values once
		// and stops updating.
		if (_lerpTimer > Time.time) {
			if (experiencePanel.LeveledStamina) {
				// Stamina uses one lerp over the full two seconds. Example: start at t=10, end at
				// t=12; at t=11 the fraction is 0.5, so 80→100 shows 90.
				_lerpPercentage = (Time.time - _initialLerpTime) / (_lerpTimer - _initialLerpTime);
				_currEXP = (uint)Mathf.Lerp (_fromEXP, _toEXP, _lerpPercentage);
				CurrentStatLevelText.text = string.Format ("{0}", _currEXP);
				ExperiencePercentageImage.fillAmount = 1;
				ExperiencePercentageText.text = "Stamina Up!";
			} else {
				// With no level-up the bar spans the whole two seconds; otherwise only the current
				// segment's length is used.
				if (_levelsGained == 0) {
					_lerpPercentage = (Time.time - _initialLerpTime) / (_lerpTimer - _initialLerpTime);
				} else {
					_lerpPercentage = (Time.time - _initialLerpTime) / (_segmentedLerpTimer - _initialLerpTime);
				}
				// Once a segment is done and levels were gained, the next segment is set up
				// instead, and _currEXP keeps its last value for this frame.
				if (_lerpPercentage < 1) {
					_currEXP = (uint)Mathf.Lerp (_fromEXP, _toEXP, _lerpPercentage);
				} else if (_levelsGained != 0) {
					SetUpNewLerps ();
				}
				// Example: 45 of 100 needed gives a fill of 0.45 and the text "45/100".
				_currPercentage = (float)_currEXP / (float)_neededEXP;
				ExperiencePercentageText.text = string.Format ("{0}/{1}", _currEXP, _neededEXP);
				ExperiencePercentageImage.fillAmount = _currPercentage;
			}
		} else {
			if (experiencePanel.LeveledStamina) {
				CurrentStatLevelText.text = string.Format ("{0}", _toEXP);
			} else {
				
				// The final state reads the racer's stat directly, which already holds the level
				// and XP after the gain.
				CurrentStatLevelText.text = string.Format ("Lvl {0}", _stat.Level);
				_currPercentage = (float)_stat.CurrentXP / (float)_stat.NeededXP;

				ExperiencePercentageImage.fillAmount = _currPercentage;
				ExperiencePercentageText.text = string.Format ("{0}/{1}", _stat.CurrentXP, _stat.NeededXP);
			}
			_isUpdating = false;
		}
	}

	/// <summary>
	/// Returns early without setting _isUpdating when stamina is already at the feed cap or the
	/// stat is at max level, so those cards stay static.
	/// </summary>
	public void StartUpdating (int _racerID, uint _gainedEXPAmount)
	{

		Debug.Log ("Starting Updating Racer " + _racerID);
		RacerID = _racerID;

		// RacerID indexes the panel's Racers, and the racer's ChickenID indexes its Chickens.
		_racer = experiencePanel.Racers [RacerID];

		_chicken = experiencePanel.Chickens [_racer.ChickenID];

		_gainedEXP = _gainedEXPAmount;

		NameText.text = _chicken.Name;

		_levelsGained = 0;
		// AssignedMaterialID indexes the sprite array of the chicken's rarity; any other rarity
		// keeps the previous sprite.
		switch (_chicken.Rarity) {
		case Chicken.ChickenRarity.Normal:
			ChookImage.sprite = experiencePanel.NormalImages [_chicken.AssignedMaterialID];
			break;
		case Chicken.ChickenRarity.Rare:
			ChookImage.sprite = experiencePanel.RareImages [_chicken.AssignedMaterialID];
			break;
		case Chicken.ChickenRarity.Golden:
			ChookImage.sprite = experiencePanel.GoldenImages [_chicken.AssignedMaterialID];
			break;
		default:
			break;
		}
		int _initialValue = 0;

		// Checks if using Feed
		if (experiencePanel.LeveledStamina) {
			_feed = experiencePanel.Feed [experiencePanel.FeedID];
			StatImage.sprite = experiencePanel.StaminaSprite;
			
			// Setting starting stamina amount
			_initialValue = _racer.Stamina;


			// If already maxed out stamina
			if (_initialValue >= _feed.MaxStamina) {
				Debug.Log ("Racer " + RacerID + "'s Stamina is already greater than Feed Limit");
				CurrentStatLevelText.text = string.Format ("{0}", _initialValue);
				ExperienceGainedText.text = string.Format ("{0} Cap", _feed.Name);
				ExperiencePercentageText.text = "Maxed Stamina!";
				ExperiencePercentageImage.fillAmount = 1;
				return;
			} 
			// If gained stamina goes over the limit
			else if (_initialValue + _gainedEXPAmount > _feed.MaxStamina) {
				Debug.Log ("Racer " + RacerID + "'s Stamina plus gained stamina is greater than Feed Limit");

				// Take the gained stamina down to whatever is left until the feed cap is reached
				_gainedEXP = (uint)(_feed.MaxStamina - _initialValue);
				CurrentStatLevelText.text = string.Format ("{0}", _initialValue);
				ExperienceGainedText.text = string.Format ("+{0} Stamina", GameController.FormatNumberNoCash (_gainedEXP));
				_currPercentage = 1;
				_fromPercentage = 1;

				_fromEXP = (uint)_initialValue;
				_toEXP = (uint)_initialValue + _gainedEXP;
				// The racer's stamina changes here, before the animation starts, so the card only
				// replays a change already applied.
				_racer.Stamina += (int)_gainedEXP;

			} 
			// If the player's stamina is going to be lower than the feed limit
			else {
				Debug.Log ("Racer " + RacerID + "'s Stamina plus is less than Feed Limit");
				CurrentStatLevelText.text = string.Format ("{0}", _initialValue);
				ExperienceGainedText.text = string.Format ("+{0} Stamina", GameController.FormatNumberNoCash (_gainedEXP));
				_currPercentage = 1;
				_fromPercentage = 1;

				_fromEXP = (uint)_initialValue;
				_toEXP = (uint)_initialValue + _gainedEXPAmount;
				_racer.Stamina += (int)_gainedEXPAmount;
			}
		} else {
			// Setting stat that gets levelled
			switch (experiencePanel.LeveledStat) {
			case ChickenRacer.Stat.Running:
				_stat = _racer.Running;
				StatImage.sprite = experiencePanel.RunSprite;
				break;
			case ChickenRacer.Stat.Jumping:
				_stat = _racer.Jumping;
				StatImage.sprite = experiencePanel.JumpSprite;
				break;
			case ChickenRacer.Stat.Swimming:

				break;
			case ChickenRacer.Stat.Flapping:

				break;
			default:
				break;
			}

			// Setting starting stat level
			_initialValue = _stat.Level;
			// A stat at the level cap gets no XP and no animation.
			if (_initialValue >= ChickenRacer.MaxLevel) {
				CurrentStatLevelText.text = string.Format ("Lvl {0}", _initialValue);
				ExperienceGainedText.text = string.Format ("+0 Exp");
				ExperiencePercentageText.text = string.Format ("Max Level!");
				ExperiencePercentageImage.fillAmount = 1;
				return;
			}
			_fromEXP = _stat.CurrentXP;
			_neededEXP = _stat.NeededXP;

			CurrentStatLevelText.text = string.Format ("Lvl {0}", _initialValue);
			ExperienceGainedText.text = string.Format ("+{0} Exp", GameController.FormatNumberNoCash (_gainedEXP));

			// HowManyLevels returns the number of level-ups the gain causes and outputs the XP
			// left in the final level.
			_levelsGained = _racer.HowManyLevels (_stat, _gainedEXP, out _leftOverEXP);
			_levelsCountdown = _levelsGained;
			_initialLevel = _stat.Level;

			// With no level-up the bar goes from current to current plus gain; otherwise the first
			// segment only fills the current level. Example: at 40/100, a gain of 30 lerps 40→70,
			// while a gain of 150 lerps 40→100 first.
			if (_levelsGained == 0) {
				_toEXP = _fromEXP + _gainedEXP;
			} else {
				_toEXP = _stat.NeededXP;
			}


			_currPercentage = (float)_fromEXP / (float)_neededEXP;
			_fromPercentage = _currPercentage;
			_toPercentage = (float)_toEXP / (float)_neededEXP;

			// Updating overall XP
			_racer.UpdateXP (experiencePanel.LeveledStat, _gainedEXPAmount);

// Setting new racer's stat
			switch (experiencePanel.LeveledStat) {
			case ChickenRacer.Stat.Running:
				_stat = _racer.Running;
				break;
			case ChickenRacer.Stat.Jumping:
				_stat = _racer.Jumping;
				break;
			case ChickenRacer.Stat.Swimming:

				break;
			case ChickenRacer.Stat.Flapping:

				break;
			default:
				break;
			}
		}
		ExperiencePercentageImage.fillAmount = _fromPercentage;
		_levelsCountup = 0;
		_lerpPercentage = 0;
		_initialLerpTime = Time.time;
		// The whole animation lasts two seconds from now.
		_lerpTimer = Time.time + 2f;

		if (_levelsGained != 0) {
			// Example: 2 levels gained gives three segments of 2/3 s each: fill the current level,
			// one full intermediate level, then the leftover XP.
			_segmentedLerpTimer = Time.time + (2f / (1f + _levelsGained));
		}
		_isUpdating = true;
	}

	/// <summary>
	/// Called from Update each time a level segment finishes. It restarts the segment clock with
	/// the same length and chooses either another full level or the final leftover.
	/// </summary>
	void SetUpNewLerps ()
	{
		// Set up new lerps for going up a level
		_initialLerpTime = Time.time;
		_segmentedLerpTimer = Time.time + (2f / (1f + _levelsGained));

		// More than one level still to pass: move the display up a level and animate a full bar
		// from 0 to that level's requirement.
		if (_levelsCountdown > 1) {
			_levelsCountup++;
			_levelsCountdown--;

			CurrentStatLevelText.text = string.Format ("Lvl {0}", _initialLevel + _levelsCountup);
			// Reaching the level cap mid-animation shows Max Level. Setting _lerpTimer to now ends
			// the animated phase, so the next Update runs the final branch.
			if (_initialLevel + _levelsCountup >= ChickenRacer.MaxLevel) {
				CurrentStatLevelText.text = string.Format ("Lvl {0}", ChickenRacer.MaxLevel);
				ExperienceGainedText.text = string.Format ("+0 Exp");
				ExperiencePercentageText.text = string.Format ("Max Level!");
				ExperiencePercentageImage.fillAmount = 1;
				_lerpTimer = Time.time;
				return;
			}

			_fromEXP = 0;

			_toEXP = _racer.HowMuchXPNeededAtLevel (_stat, _initialLevel + _levelsCountup);

			_neededEXP = _toEXP;
			_lerpPercentage = 0;

		} else {
			// Last segment: animate from 0 to the leftover XP in the final level, whose
			// requirement is the stat's NeededXP after UpdateXP.
			Debug.Log ("Finished levelling, time for leftoverEXP -> " + _leftOverEXP);

			if (_initialLevel + _levelsGained >= ChickenRacer.MaxLevel) {
				CurrentStatLevelText.text = string.Format ("Lvl {0}", ChickenRacer.MaxLevel);
				ExperienceGainedText.text = string.Format ("+0 Exp");
				ExperiencePercentageText.text = string.Format ("Max Level!");
				ExperiencePercentageImage.fillAmount = 1;
				_lerpTimer = Time.time;
				return;
			}

			_fromEXP = 0;
			_toEXP = _leftOverEXP;

			_lerpPercentage = 0;

			_neededEXP = _stat.NeededXP;
			CurrentStatLevelText.text = string.Format ("Lvl {0}", _initialLevel + _levelsGained);
		}
	}
}
