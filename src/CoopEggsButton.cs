/*
 * A screen-space button that tracks a building in the world by projecting a point in front of it
 * through the camera into canvas coordinates, and shrinks as the orthographic camera zooms out.
 * StartFollow binds it to a building, lifts the inner button according to the building's collider
 * size, places it and marks it Enabled. While it is enabled, an outside caller keeps calling
 * FollowObject each frame. StopFollow parks it off-screen, and a press forwards to the building's
 * TappedCollectEggs. Start must have set UIOffset before any placement.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class CoopEggsButton : MonoBehaviour {
    public BuildingInScene thisBuildingInScene;
    public bool Enabled;

    public RectTransform thisRectTransform;
    public RectTransform CanvasRect;
    public RectTransform ActualButton;
    public Camera MainCamera;
    public float BuildingForwardAmount;
    public Vector3 UIBasePosition;
    [ReadOnly]
    public Vector3 UIRelPosition;
    [HideInInspector]
    public Vector2 UIOffset;
    [HideInInspector]
    public Vector2 UIViewportPosition;
    [HideInInspector]
    public Vector2 UIProportionalPosition = new Vector2();
    [HideInInspector]
    public Vector2 UIPos = new Vector2();
    private Vector3 UIScale = new Vector3();

    void Start() {
        // UIOffset is half the canvas size, so subtracting it turns a position measured from the
        // lower-left corner into one measured from the canvas centre.
        UIOffset = new Vector2(CanvasRect.sizeDelta.x / 2, CanvasRect.sizeDelta.y / 2);

        // A building already assigned is kept; otherwise the search starts at this object, because
        // GetComponentInParent also checks the object itself.
        if (thisBuildingInScene) return;
        else if (GetComponentInParent<BuildingInScene>()) thisBuildingInScene = GetComponentInParent<BuildingInScene>();
        else if (transform.parent.GetComponentInParent<BuildingInScene>()) thisBuildingInScene = transform.parent.GetComponentInParent<BuildingInScene>();
    }

    public void FollowObject() {
        // On a 1920x1080 canvas, viewport (0.5, 0.5) scales to (960, 540), and minus the offset
        // that gives (0, 0), the canvas centre.
        UIViewportPosition = MainCamera.WorldToViewportPoint(thisBuildingInScene.transform.position + (thisBuildingInScene.transform.forward * BuildingForwardAmount));

        UIProportionalPosition.x = UIViewportPosition.x * CanvasRect.sizeDelta.x;
        UIProportionalPosition.y = UIViewportPosition.y * CanvasRect.sizeDelta.y;

        UIPos.x = UIProportionalPosition.x - UIOffset.x;
        UIPos.y = UIProportionalPosition.y - UIOffset.y;

        transform.localPosition = UIPos;

        // orthographicSize 6 gives scale 1 and 12 gives 0.5; 24 gives 0.25, clamped up to 0.35,
        // and 3 gives 2, clamped down to 1.
        UIScale.x = Mathf.Clamp(1.0f / (MainCamera.orthographicSize / 6), 0.35f, 1);
        UIScale.y = Mathf.Clamp(1.0f / (MainCamera.orthographicSize / 6), 0.35f, 1);
        UIScale.z = Mathf.Clamp(1.0f / (MainCamera.orthographicSize / 6), 0.35f, 1);

        transform.localScale = UIScale;
    }

    public void StartFollow(BuildingInScene toBuilding) {
        thisBuildingInScene = toBuilding;
        UIRelPosition = UIBasePosition;
        // The inner button's height is scaled by the length of the collider's size vector, for
        // example base 20 with size (3,4,0) gives 20*5 = 100, while a magnitude of 10 gives 200,
        // clamped to 130; the building needs a BoxCollider.
        UIRelPosition.y = UIBasePosition.y * thisBuildingInScene.GetComponent<BoxCollider>().size.magnitude;
        UIRelPosition.y = Mathf.Clamp(UIRelPosition.y, 0, 130);
        ActualButton.transform.localPosition = UIRelPosition;

        UIViewportPosition = MainCamera.WorldToViewportPoint(thisBuildingInScene.transform.position + (thisBuildingInScene.transform.forward * BuildingForwardAmount));

        UIProportionalPosition.x = UIViewportPosition.x * CanvasRect.sizeDelta.x;
        UIProportionalPosition.y = UIViewportPosition.y * CanvasRect.sizeDelta.y;

        UIPos.x = UIProportionalPosition.x - UIOffset.x;
        UIPos.y = UIProportionalPosition.y - UIOffset.y;

        transform.localPosition = UIPos;

        // This is the same scale as FollowObject but capped at 1.5, so at orthographicSize 4 this
        // placement gets 1.5 and the next FollowObject call brings it to 1.
        UIScale.x = Mathf.Clamp(1.0f / (MainCamera.orthographicSize / 6), 0.35f, 1.5f);
        UIScale.y = Mathf.Clamp(1.0f / (MainCamera.orthographicSize / 6), 0.35f, 1.5f);
        UIScale.z = Mathf.Clamp(1.0f / (MainCamera.orthographicSize / 6), 0.35f, 1.5f);

        transform.localScale = UIScale;

        // Enabled is set last; the handler moves only enabled buttons and treats disabled ones as
        // free slots.
        Enabled = true;
    }

    public void StopFollow() {
        Enabled = false;
        // The button is parked off-screen at y -1000 rather than deactivated.
        transform.localPosition = new Vector3(0, -1000, 0);
    }

    public void OnPressedButton() {
        thisBuildingInScene.TappedCollectEggs();
    }
}
