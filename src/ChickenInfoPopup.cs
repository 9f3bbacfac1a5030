/*
 * Keeps a UI popup with a chicken's name and rarity pinned near a world object on screen.
 * ShowPopup sets the text and target, places the popup at once and turns on tracking; Update then
 * repeats the same placement each frame while ShowingInfoPopup is true. HidePopup stops tracking
 * and parks the popup at offscreenVector. Start caches half the canvas size, which every placement
 * relies on.
 */
using UnityEngine;
using TMPro;
using Sirenix.OdinInspector;

public class ChickenInfoPopup : MonoBehaviour
{
    [Header("Enabled/disabled")]
    public bool ShowingInfoPopup = false; //when popup active
    
    [Header("Components")]
    public Camera MainCamera; //uses this camera as the position calculation location
    public Transform CurrentTarget; //target we want to follow
    public TextMeshProUGUI ChickenNameUI; //chicken Name text above chicken
    public TextMeshProUGUI ChickenRarityUI;
    public RectTransform CanvasRect;
    
    [Header("Movement and location")]
    public Vector3 offscreenVector;
    public Vector2 PopupOffset;
    Vector2 PopupViewportPosition;
    /// <summary>
    /// Half of CanvasRect's size, subtracted to turn bottom-left-based canvas units into
    /// centre-based localPosition.
    /// </summary>
    Vector2 PopupCanvasOffset;
    Vector3 PopupScale = new Vector3();
    Vector2 PopupProportionalPosition = new Vector2();
    Vector2 PopupPos = new Vector2();

    void Start()
    {
        // Read once here, so a later canvas resize is not reflected.
        PopupCanvasOffset = new Vector2(CanvasRect.sizeDelta.x / 2, CanvasRect.sizeDelta.y / 2);
    }


    void Update()
    {
        if (ShowingInfoPopup == true)
        {
            PopupViewportPosition = MainCamera.WorldToViewportPoint(CurrentTarget.position);
            // Viewport coordinates (0 to 1) scaled to canvas units: viewport x 0.5 on an 800-wide
            // canvas gives 400, and subtracting the 400 half-offset gives localPosition 0, the
            // centre.
            PopupProportionalPosition.x = PopupViewportPosition.x * CanvasRect.sizeDelta.x;
            PopupProportionalPosition.y = PopupViewportPosition.y * CanvasRect.sizeDelta.y;

            // Scale is 6 / orthographicSize, clamped to 0.8–1.5. Size 6 gives 1, size 3 gives 2
            // clamped to 1.5, and size 10 gives 0.6 clamped to 0.8.
            PopupScale.x = Mathf.Clamp(1 / (MainCamera.orthographicSize / 6), 0.8f, 1.5f);
            PopupScale.y = Mathf.Clamp(1 / (MainCamera.orthographicSize / 6), 0.8f, 1.5f);
            PopupScale.z = Mathf.Clamp(1 / (MainCamera.orthographicSize / 6), 0.8f, 1.5f);

            // PopupOffset is multiplied by the scale so the gap to the target grows and shrinks
            // with the popup.
            PopupPos.x = PopupProportionalPosition.x - PopupCanvasOffset.x + (PopupOffset.x * PopupScale.x);
            PopupPos.y = PopupProportionalPosition.y - PopupCanvasOffset.y + (PopupOffset.y * PopupScale.y);

            transform.localPosition = PopupPos;
            transform.localScale = PopupScale;
        }
    }


    public void ShowPopup(Transform chickenTransform, string ChickenName, Chicken.ChickenRarity ChickenRarity)
    {
        CurrentTarget = chickenTransform;
        ChickenNameUI.text = ChickenName;

        ChickenRarityUI.text = ChickenRarity.ToString() + " Chicken";


        // Placement is done here as well, so the popup is positioned before the next Update runs.
        PopupViewportPosition = MainCamera.WorldToViewportPoint(CurrentTarget.position);
        PopupProportionalPosition.x = PopupViewportPosition.x * CanvasRect.sizeDelta.x;
        PopupProportionalPosition.y = PopupViewportPosition.y * CanvasRect.sizeDelta.y;

        PopupScale.x = Mathf.Clamp(1 / (MainCamera.orthographicSize/6), 0.8f, 1.5f);
        PopupScale.y = Mathf.Clamp(1 /( MainCamera.orthographicSize/6), 0.8f, 1.5f);
        PopupScale.z = Mathf.Clamp(1 / (MainCamera.orthographicSize/6), 0.8f, 1.5f);

        PopupPos.x = PopupProportionalPosition.x - PopupCanvasOffset.x + (PopupOffset.x * PopupScale.x);
        PopupPos.y = PopupProportionalPosition.y - PopupCanvasOffset.y + (PopupOffset.y * PopupScale.y);

        transform.localPosition = PopupPos;
        transform.localScale = PopupScale;

        ShowingInfoPopup = true;
    }


    public void HidePopup()
    {
        ShowingInfoPopup = false;
        // The popup is moved away, not deactivated, and its text stays set.
        transform.localPosition = offscreenVector;
    }
   
}
