/*
 * One race entry in the race menu: it labels itself from a race wave, forwards clicks to
 * RaceMenuHandler.SetInfoToRace, and recolors itself when selected or deselected.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RaceMenuButton : MonoBehaviour
{
	public RaceMenuHandler raceMenuHandler;
	public int RaceID;
	public TextMeshProUGUI buttonText;
	public Button ThisButton;
	ColorBlock _buttonColors;

	// Use this for initialization
	void Start ()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	public void SelectedRace ()
	{
		// Finds the handler on first use if none was assigned.
		if(!raceMenuHandler)
		{
			raceMenuHandler = GameObject.FindObjectOfType<RaceMenuHandler> ();
		}
		raceMenuHandler.SetInfoToRace (RaceID, this);
	}

	/// <summary>
	/// ColorBlock is a struct, so it is copied, edited and assigned back to take effect. Both
	/// colors come from the handler.
	/// </summary>
	public void ChangeColor (bool _selected)
	{
		if(_selected)
		{
			_buttonColors = ThisButton.colors;
			_buttonColors.normalColor = raceMenuHandler.SelectedButtonColor;
			_buttonColors.highlightedColor = raceMenuHandler.SelectedButtonColor;
			ThisButton.colors = _buttonColors;
		}
		else
		{
			_buttonColors = ThisButton.colors;
			_buttonColors.normalColor = raceMenuHandler.NormalButtonColor;
			_buttonColors.highlightedColor = raceMenuHandler.NormalButtonColor;
			ThisButton.colors = _buttonColors;
		}
	}

	public void AssignToRace (RaceWave toWave)
	{
		RaceID = toWave.raceId;

		buttonText.text = string.Format ("Race {0}", RaceID);
	}
}
