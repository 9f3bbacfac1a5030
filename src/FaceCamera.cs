using UnityEngine;
using Sirenix.OdinInspector;

public class FaceCamera : MonoBehaviour {

// Update is called once per frame
void Update () {
       // Forward points away from the camera, so a facing quad or text reads the right way round
       // instead of mirrored.
       transform.rotation = Quaternion.LookRotation((transform.position - Camera.main.transform.position).normalized);
	}
}
