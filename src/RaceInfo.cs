using UnityEngine;
using UnityEngine.UI;

public class RaceInfo : MonoBehaviour
{
	public GameObject raceInfoPanel;
	bool dontShow = false;
	public bool showingInfo = true;
	void Start()
	{
		// The window shows unless a stored 1 says not to; that choice is kept until changed.
		dontShow = PlayerPrefs.GetInt("DontShow") == 1;
		if(PlayerPrefs.GetInt("DontShow") == 0)
			EnableWindow();
	}

	public void EnableWindow(){
		if(showingInfo){
			CloseWindow();
		}
		raceInfoPanel.SetActive(true);
	}

	public void CloseWindow(){
		showingInfo = false;
		raceInfoPanel.SetActive(false);
		// Closing also saves the current choice, so a plain close stores 0.
		PlayerPrefs.SetInt("DontShow", dontShow ? 1 : 0);
	}

	public void DontShow(GameObject obj){
		dontShow = obj.GetComponent<Toggle>().isOn;
		CloseWindow();
	}

}
