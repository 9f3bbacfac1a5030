/*
 * Holds the farm area as static bounds that are four times the size of the source bounds. The
 * source is FarmBoundsHandler's level 0 bounds when that handler exists, otherwise the inspector
 * value.
 */
using UnityEngine;

public class FarmBounds : MonoBehaviour {

	public static Bounds farmBounds;
    public Bounds theFarmBounds;
    public static FarmBounds instance;
	// Use this for initialization

	void Awake() {
        instance = this;
        if (FarmBoundsHandler.instance != null)
        {
            UpdateBounds(FarmBoundsHandler.instance.Level0Bounds);
        }
        else {
            UpdateBounds(theFarmBounds);
        }
              
	}
    public void UpdateBounds(Bounds _farmBounds) {
        // The size is multiplied by 4 around the same center, so 10 wide becomes 40. theFarmBounds
        // stores the result for the gizmo, so a later call scales whatever bounds it is given.
        farmBounds = new Bounds(_farmBounds.center, _farmBounds.size * 4);
        theFarmBounds = farmBounds;
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(theFarmBounds.center, theFarmBounds.size);
    }
}
