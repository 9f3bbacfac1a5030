using UnityEngine;

public class GridTrigger : MonoBehaviour
{
	public Grid grid;
	public bool enable = true;
	private void OnTriggerEnter(Collider other)
	{
		//if the other tag is player then enable or disable the grid
		if (other.transform.CompareTag ("Player")) {
			// Entering never toggles the grid: enable fixes which state it ends in.
			if (enable) {
				grid.gameObject.SetActive (true);
			} else {
				grid.gameObject.SetActive (false);
			}
		}
	}
}
