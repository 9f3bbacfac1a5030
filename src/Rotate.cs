using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float speed = 3f;

    // Update is called once per frame
    void Update()
    {
        // Speed is in degrees per second, for example 3 gives 3 degrees each second, whatever the
        // frame rate.
        transform.Rotate(Vector3.forward, speed * Time.deltaTime);
    }
}
