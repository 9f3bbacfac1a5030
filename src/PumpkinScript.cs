using UnityEngine;

/// <summary>
/// A pumpkin of the Pumpkin Smash: it grows in from nothing and is removed when smashed.
/// </summary>
public class PumpkinScript : MonoBehaviour
{
    public float growTime = 0.5f;

    private Vector3 fullScale;
    private float growStart = -1;

    private void Awake()
    {
        // The prefab's own scale, taken before the spawner sets it to zero.
        fullScale = transform.localScale;
    }

    public void BeginScaling()
    {
        growStart = Time.time;
    }

    private void Update()
    {
        if (growStart < 0)
        {
            return;
        }
        float t = (Time.time - growStart) / growTime;
        transform.localScale = Vector3.Lerp(Vector3.zero, fullScale, t);
        if (t >= 1)
        {
            growStart = -1;
        }
    }

    /// <summary>
    /// The event has already taken it off its list; this only removes it from the farm.
    /// </summary>
    public void Explode()
    {
        GlobalEventManager.instance.DestroyPumpkin(gameObject);
    }
}
