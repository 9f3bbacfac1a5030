using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Adds the game controller reference, which InfoPanelButton uses to read cash and perform
/// upgrades.
/// </summary>
public class InfoPanelObject : InfoPanelInterface {
	public GameController gameController; 	/*!<This is a reference to the game controller*/
}
