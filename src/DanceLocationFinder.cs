using UnityEngine;

public class DanceLocationFinder : MonoBehaviour {

    /// <summary>
    /// Counts overlapping colliders on layer 9. Dancing is allowed only when none overlap, and
    /// every Enter must be paired with an Exit or the count drifts.
    /// </summary>
    public LayerMask buildingLayer;
    public int cols = 0;
    public bool CanDance()
    {
        return cols <= 0;
    }
    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == 9) {
            cols++;
        }
    }

    private void OnTriggerExit(Collider other)  {
        if (other.gameObject.layer == 9) {
            cols--;
        }
    }
}
