/*
 * Turns a tapped training-center building into a UI action. Each building's inspector flags choose
 * the panel it opens, or the Gate flag returns to the farm. The world-space label is turned at
 * start to face the same way as the training camera.
 */
using UnityEngine;
using TMPro;
using Sirenix.OdinInspector;

public class TrainingBuilding : MonoBehaviour
{
    public ChickenRacer.Stat TrainingStat;
    public bool IsRacerBuilding;
    public bool IsFeederBuilding;
    public bool IsRaceBuilding;
    public bool IsGate;
    public Transform DisplayCanvasTransform;
    public TextMeshProUGUI DisplayText;
    public Transform TrainingCameraTransform;
    public UIHandlerTrainingCenter uiHandlerTC;

    private bool _isMobile;

    void Start()
    {
        _isMobile = Application.isMobilePlatform;


        // Copying the camera's forward vector makes the label face the same way as the camera, so
        // its text reads correctly from that view.
        DisplayCanvasTransform.forward = TrainingCameraTransform.forward;
    }

    void Update()
    {

    }

    /// <summary>
    /// The Odin button runs this from the inspector. It fills in the canvas, the label and the
    /// scene's UI handler.
    /// </summary>
    [Button]
    private void GrabVars()
    {
        DisplayCanvasTransform = GetComponentInChildren<Canvas>().transform;
        DisplayText = GetComponentInChildren<TextMeshProUGUI>();

        uiHandlerTC = FindObjectOfType<UIHandlerTrainingCenter>();
    }

    /// <summary>
    /// The flags are checked in order, and the first true one wins. A building with none set opens
    /// the training panel.
    /// </summary>
    public void WasTapped()
    {

        if (IsRacerBuilding)
        {
            uiHandlerTC.ToggleRacersPanel(false);
        }
        else if (IsFeederBuilding)
        {
            uiHandlerTC.ToggleRacerFeedingPanel();

        }
        else if (IsRaceBuilding)
        {
            uiHandlerTC.ToggleRacePanel();
        }
        else if (IsGate)
        {
            uiHandlerTC.trainingCenter.BackToFarm();
        }
        else
        {
            uiHandlerTC.ToggleRacerTrainingPanel();
        }
    }
}
