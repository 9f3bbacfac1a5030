using UnityEngine;

public class DanceLocationFinder : MonoBehaviour {

    /// <summary>
    /// Counts overlapping colliders on layer 9. Dancing is allowed only when none overlap; a
    /// collider destroyed or switched off inside sends no Exit, so CanDance drops it and recounts.
    /// </summary>
    public LayerMask buildingLayer;
    public int cols = 0;
    private System.Collections.Generic.HashSet<Collider> inside = new System.Collections.Generic.HashSet<Collider>();
    public bool CanDance()
    {
        inside.RemoveWhere(c => !c || !c.enabled || !c.gameObject.activeInHierarchy);
        cols = inside.Count;
        return cols <= 0;
    }
    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == 9) {
            cols++;
            inside.Add(other);
        }
    }

    private void OnTriggerExit(Collider other)  {
        if (other.gameObject.layer == 9) {
            cols--;
            inside.Remove(other);
        }
    }
}
