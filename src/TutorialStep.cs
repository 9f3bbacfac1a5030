using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One step of a TutorialSection: its text, what it waits for and the UI it points at. While the
/// step runs it listens to the clicks of its target buttons and moves the tutorial on.
/// </summary>
[Serializable] public class TutorialStep {
    public enum WaitForType { TutorialPanelPress, UnityEvent, InputFieldEvent, ButtonPress, PlayerInput, ShopButtonPress, ConstructionButtonPress, BuildingSelection, EggShopButtonPress, EggHatch, ShopTitlePress }
    public enum PlayerInputType { Pan, Zoom, Rotate }

    [TextArea]
    public string StepDescription;
    [TextArea]
    public string PhoneStepDescription;
    public bool UseChickenName;
    public int ChickenNameID;

    public WaitForType WaitFor;
    public PlayerInputType InputType;
    public Building.GiveType WaitForBuildingGiveType;
    public bool OptionalCompletion;

    public Button WaitForButton;
    public ShopPanelButton WaitForShopButton;
    public ConstructionButton WaitForConstructionButton;
    public EggShopButton WaitForEggButton;
    public Image WaitForButtonImage;
    public Color NormalImageColor = Color.white;
    public bool JiggleButton;
    public TextMeshProUGUI ShopTitleText;

    public bool MoveTutorialHolder;
    public bool ReturnToOriginalPos;
    public Vector2 ToPos;
    public Vector2 ToSize;

    public bool HandHoldMode;
    public bool EnableShopButtons;
    public ShopPanelButton[] ShopButtonsToEnable;
    public bool EnableNormalButtons;
    public Button[] NormalButtonsToEnable;
    public bool EnableConstructionButtons;
    public ConstructionButton[] ConstructionButtonsToEnable;

    public bool InStep;
    public bool FinishedStep;

    /// <summary>
    /// Hand-hold mode has switched every button off, so the step's own target and buttons are
    /// switched back on before it starts listening to them.
    /// </summary>
    public void StartEventMethod() {
        InStep = true;
        FinishedStep = false;

        if (EnableShopButtons) {
            for (int i = 0; i < ShopButtonsToEnable.Length; i++) ShopButtonsToEnable[i].enabled = true;
        }
        if (EnableNormalButtons) {
            for (int i = 0; i < NormalButtonsToEnable.Length; i++) NormalButtonsToEnable[i].interactable = true;
        }
        if (EnableConstructionButtons) {
            for (int i = 0; i < ConstructionButtonsToEnable.Length; i++) ConstructionButtonsToEnable[i].enabled = true;
        }

        switch (WaitFor) {
            case WaitForType.ButtonPress:
                WaitForButton.interactable = true;
                WaitForButton.onClick.AddListener(WaitCompleted);
                break;
            case WaitForType.ShopButtonPress:
                WaitForShopButton.enabled = true;
                WaitForShopButton.onClick += WaitCompleted;
                break;
            case WaitForType.ConstructionButtonPress:
                WaitForConstructionButton.enabled = true;
                WaitForConstructionButton.onClick += WaitCompleted;
                break;
            case WaitForType.EggShopButtonPress:
                WaitForEggButton.enabled = true;
                WaitForEggButton.onClick += WaitCompleted;
                break;
            case WaitForType.ShopTitlePress:
                TutorialHandler.instance.ShopPanelTitleButton.enabled = true;
                break;
        }
    }

    public void EndEventMethod() {
        InStep = false;
        FinishedStep = true;

        switch (WaitFor) {
            case WaitForType.ButtonPress:
                WaitForButton.onClick.RemoveListener(WaitCompleted);
                break;
            case WaitForType.ShopButtonPress:
                WaitForShopButton.onClick -= WaitCompleted;
                break;
            case WaitForType.ConstructionButtonPress:
                WaitForConstructionButton.onClick -= WaitCompleted;
                break;
            case WaitForType.EggShopButtonPress:
                WaitForEggButton.onClick -= WaitCompleted;
                break;
        }
    }

    /// <summary>
    /// What the step waited for has happened; only the first call while the step runs counts.
    /// </summary>
    public void WaitCompleted() {
        if (!InStep || FinishedStep) return;

        TutorialHandler.instance.EnterNextStep();
    }
}
