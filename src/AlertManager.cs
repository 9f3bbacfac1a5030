/*
 * Tracks a fixed catalogue of alerts in AllPotentialAlerts and turns them on and off in two ways:
 * by polling game values every frame, and by reacting to events from the construction, chicken,
 * pumpkin-event and farm-bounds handlers. Each active alert goes into CurrentAlerts and into one
 * list per type. Those type lists drive the side-panel counters and set the order the popup pages
 * through. A single popup shows one alert at a time and records it in PopupAlertID, plus its
 * position in its type list in PopupAlertSectionID; dismissing, paging and starting the pumpkin
 * event all read those two fields. AlertSaves mirrors each alert's active flag and activation
 * count; it is written on every activation change and by SaveAlerts, and LoadAlerts replays it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using System.Linq;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// AlertLength stays zero until Start runs, so the polling and event loops below see no alerts
/// before then; the handler references must be assigned in the inspector because they are used
/// without null checks.
/// </summary>
public class AlertManager : MonoBehaviour
{
    /// <summary>
    /// Supplies the space, food, water, happiness, chicken, cash and income values that
    /// MonitorAlerts compares, and receives the pumpkin score and cash reward after the pumpkin
    /// event.
    /// </summary>
    public GameController gameController;
    public ChickenHandler chickenHandler;
    public ConstructionHandler constructionHandler;
    /// <summary>
    /// While its GameObject is active and InTutorial is true, polling, activation, deactivation and
    /// popup display are all skipped.
    /// </summary>
    public TutorialHandler tutorialHandler;
    /// <summary>
    /// Read for the time-of-day and rain conditions, and told when the pumpkin event starts and
    /// when its end alert is shown.
    /// </summary>
    public WeatherHandler weatherHandler;
    public FarmBoundsHandler farmBoundsHandler;

    [Header("UI")]
    public Transform AlertPopup;
    /// <summary>
    /// Title and body text of the popup; DisplayAlert overwrites the body for pumpkin-end and
    /// chicken-leaving alerts.
    /// </summary>
    public TextMeshProUGUI AlertNameUI;
    public TextMeshProUGUI AlertContentsUI;
    public GameObject ImportantAlertPopupUI;
    public GameObject TipsAlertPopupUI;
    public GameObject InfoAlertPopupUI;
    /// <summary>
    /// Next and previous are shown only when the displayed alert has a neighbour on that side in
    /// its type list.
    /// </summary>
    public GameObject AlertPopupNextButton;
    public GameObject AlertPopupPrevButton;
    public GameObject AlertAcceptButton;
    /// <summary>
    /// For the pumpkin-start alert, the start and dismiss pair replaces the accept button.
    /// </summary>
    public GameObject AlertStartEventButton;
    public GameObject AlertDismissEventButton;

    /// <summary>
    /// One side indicator per type, visible only while that type's list is non-empty, with its
    /// count text beside it.
    /// </summary>
    public GameObject ImportantAlertSideUI;
    public GameObject TipsAlertSideUI;
    public GameObject InfoAlertSideUI;
    public TextMeshProUGUI ImportantAlertAmountUI;
    public TextMeshProUGUI TipsAlertAmountUI;
    public TextMeshProUGUI InfoAlertAmountUI;

    [Header("Alerts")]
    [ReadOnly]
    public List<Alert> CurrentAlerts = new List<Alert>();
    [ReadOnly]
    public List<Alert> ImportantAlerts = new List<Alert>();
    [ReadOnly]
    public List<Alert> InfoAlerts = new List<Alert>();
    [ReadOnly]
    public List<Alert> TipsAlerts = new List<Alert>();
    /// <summary>
    /// Kept outside all lists and counters; its name and content are overwritten on each call, so
    /// only one warning exists at a time, and DismissAlert checks it before any catalogue alert.
    /// </summary>
    public Alert WarningAlert;
    /// <summary>
    /// The array index serves as the alert ID everywhere: PopupAlertID is set from an alert's
    /// AlertID and then indexes this array and AlertSaves, so each alert's AlertID must equal its
    /// position.
    /// </summary>
    public Alert[] AllPotentialAlerts;
    private int AlertLength;
    /// <summary>
    /// AlertID of the alert most recently passed to DisplayAlert.
    /// </summary>
    private int PopupAlertID;
    /// <summary>
    /// Position of the displayed alert in its type list; List.IndexOf gives -1 if it is not there.
    /// </summary>
    private int PopupAlertSectionID;
    /// <summary>
    /// Set when a side indicator opens the popup and cleared when the popup closes through
    /// DismissAlert or StartPumpkinEvent.
    /// </summary>
    private bool ViewingFromManualPress;
    /// <summary>
    /// Indexed by alert ID in ActivateAlert and DeactivateAlert, so it must be at least as long as
    /// the highest ID used.
    /// </summary>
    public AlertSave[] AlertSaves;

    private EventData pumpkinEData;
    /// <summary>
    /// Captured when the end alert is raised; DisplayAlert reads its score for both the reward text
    /// and the cash granted on dismissal.
    /// </summary>
    private EventResults pumpkinEResults;
    /// <summary>
    /// Only the most recent name is kept; the popup reads it when shown, so a later event arriving
    /// before display replaces the name.
    /// </summary>
    private string chickenLeavingName;
    private string chickenLeftName;


    /// <summary>
    /// Receives -1 and true when the warning alert is dismissed; otherwise the dismissed catalogue
    /// alert's ID and false.
    /// </summary>
    public delegate void DismissAlertDelegate(int _alertID, bool _warningAlert);
    public event DismissAlertDelegate DismissedAlert;

    /// <summary>
    /// Set by the first AlertManager to run Start; later instances leave it unchanged.
    /// </summary>
    public static AlertManager instance;


    // Use this for initialization
    void Start()
    {
        if (!instance)
        {
            instance = this;
        }

        // Must be set before SetUpAlertEvents, whose wake loop is bounded by it.
        AlertLength = AllPotentialAlerts.Length;
        SetUpAlertEvents();
        // Syncs the side indicators with the lists; on a fresh start all lists are empty, so every
        // indicator is hidden.
        UpdateAlertHolder();

        // Dismissing the warning alert can then chain the Halloween warning through
        // CheckForEventAlert.
        DismissedAlert += CheckForEventAlert;

    }

    private void OnDisable()
    {
        // Mirrors SetUpAlertEvents, so the same handlers, including PumpkinAttackEvent.instance,
        // must still exist when this object is disabled.
        ResetAlertEvents();

        DismissedAlert -= CheckForEventAlert;
    }

    // Update is called once per frame
    void Update()
    {
        // While the tutorial runs, conditions are not polled, so nothing is auto-activated or
        // auto-dismissed.
        if (tutorialHandler.gameObject.activeSelf && tutorialHandler.InTutorial)
            return;
        
        MonitorAlerts();
    }

    /// <summary>
    /// Adds the alert to CurrentAlerts and its type list without checking membership. Every caller
    /// in this class first skips alerts that are already active, except LoadAlerts, which clears
    /// the lists beforehand.
    /// </summary>
    public void ActivateAlert(int AlertID)
    {
        if (tutorialHandler.gameObject.activeSelf && tutorialHandler.InTutorial)
            return;

        AllPotentialAlerts[AlertID].ActivateAlert();
        CurrentAlerts.Add(AllPotentialAlerts[AlertID]);
        switch(AllPotentialAlerts[AlertID].AlertType)
        {
            case Alert.alertType.Important:
                ImportantAlerts.Add(AllPotentialAlerts[AlertID]);
                break;
            case Alert.alertType.Tip:
                TipsAlerts.Add(AllPotentialAlerts[AlertID]);
                break;
            case Alert.alertType.Info:
                InfoAlerts.Add(AllPotentialAlerts[AlertID]);
                break;
            default:
                break;
        }
        // Refresh before the popup opens so the side counts already include the new alert.
        UpdateAlertHolder();

        // Alerts without InstantAlert only increase the side counter until the player opens them.
        if (AllPotentialAlerts[AlertID].InstantAlert)
            DisplayAlert(AlertID);

        // The save entry is updated after Alert.ActivateAlert so it records the activation count
        // as that call left it.
        AlertSaves[AlertID].AlertActive = true;
        AlertSaves[AlertID].AlertActivationAmount = AllPotentialAlerts[AlertID].AlertActivationAmount;
    }

    public void DeactivateAlert(int AlertID)
    {
        // A second call for an alert that is already inactive returns here, so lists and saves are
        // touched only once.
        if (!AllPotentialAlerts[AlertID].AlertActive)
            return;

        if (tutorialHandler.gameObject.activeSelf && tutorialHandler.InTutorial)
            return;

        CurrentAlerts.Remove(AllPotentialAlerts[AlertID]);
        switch (AllPotentialAlerts[AlertID].AlertType)
        {
            case Alert.alertType.Important:
                ImportantAlerts.Remove(AllPotentialAlerts[AlertID]);
                break;
            case Alert.alertType.Tip:
                TipsAlerts.Remove(AllPotentialAlerts[AlertID]);
                break;
            case Alert.alertType.Info:
                InfoAlerts.Remove(AllPotentialAlerts[AlertID]);
                break;
            default:
                break;
        }
        // The alert leaves the lists before it is marked inactive, and the counters are refreshed
        // after both steps.
        AllPotentialAlerts[AlertID].DeactivateAlert();
        UpdateAlertHolder();

        AlertSaves[AlertID].AlertActive = false;
        AlertSaves[AlertID].AlertActivationAmount = AllPotentialAlerts[AlertID].AlertActivationAmount;
    }

    /// <summary>
    /// Shows a free-text warning at once, without touching lists, counters or saves; calling it
    /// again replaces the text of the current warning.
    /// </summary>
    public void ActivateWarningAlert(string warningName, string warningDescription)
    {
        WarningAlert.AlertName = warningName;
        WarningAlert.AlertContent = warningDescription;
        WarningAlert.ActivateAlert();

        DisplayAlert(WarningAlert);
    }

    /// <summary>
    /// Performs the same steps as ActivateWarningAlert.
    /// </summary>
    public void ActivateWarningAlertFromLoad(string warningName, string warningDescription)
    {
        WarningAlert.AlertName = warningName;
        WarningAlert.AlertContent = warningDescription;
        WarningAlert.ActivateAlert();

        DisplayAlert(WarningAlert);
    }

    /// <summary>
    /// Inactive alerts are activated when their condition holds. Active alerts are auto-dismissed
    /// only when AutomaticDismiss is set, and only for Resource or Happiness conditions with
    /// BeneathAmount, once the value rises strictly above the threshold.
    /// </summary>
    public void MonitorAlerts()
    {
        for(int a = 0; a < AlertLength; a++)
        {
            if(AllPotentialAlerts[a].AlertActive)
            {
                // Active alerts without AutomaticDismiss stay active until DismissAlert or
                // StartPumpkinEvent removes them.
                if (!AllPotentialAlerts[a].AutomaticDismiss)
                    continue;

                switch (AllPotentialAlerts[a].AlertCondition)
                {
                    case Alert.alertCondition.Resource:
                        switch (AllPotentialAlerts[a].ResourceType)
                        {
                            case Building.GiveType.Space:

                                // Activation uses <= and dismissal uses >, so with ResourceAmount
                                // 10 the alert activates at space 10 and clears at 11, and no
                                // single value does both.
                                if (AllPotentialAlerts[a].BeneathAmount && gameController.AvaliableSpace > AllPotentialAlerts[a].ResourceAmount)
                                    DeactivateAlert(a);

                                break;
                            case Building.GiveType.Food:

                                if (AllPotentialAlerts[a].BeneathAmount && gameController.CurrentFoodAvaliable > AllPotentialAlerts[a].ResourceAmount)
                                    DeactivateAlert(a);

                                break;
                            case Building.GiveType.Water:

                                if (AllPotentialAlerts[a].BeneathAmount && gameController.CurrentWaterAvaliable > AllPotentialAlerts[a].ResourceAmount)
                                    DeactivateAlert(a);

                                break;
                            default:
                                break;
                        }
                        break;
                    case Alert.alertCondition.Happiness:
                        if (AllPotentialAlerts[a].BeneathAmount && gameController.CurrentOverallHappiness > AllPotentialAlerts[a].HappinessAmount)
                                DeactivateAlert(a);

                        break;
                    default:
                        break;
                }
            } else
            {
                // One-time alerts stop being considered once their activation count reaches 1.
                if (AllPotentialAlerts[a].OneTimeAlert && AllPotentialAlerts[a].AlertActivationAmount >= 1)
                    continue;

                // A waiting alert is skipped until its OtherAlertID alert has been activated at
                // least once; unlike the event handlers, this path does not also require that
                // other alert to be inactive.
                if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActivationAmount < 1)
                    continue;

                switch (AllPotentialAlerts[a].AlertCondition)
                {
                    case Alert.alertCondition.Resource:
                        switch (AllPotentialAlerts[a].ResourceType)
                        {
                            case Building.GiveType.Space:
                                if (AllPotentialAlerts[a].BeneathAmount)
                                {
                                    // Both comparisons include the threshold, so a value exactly
                                    // equal to ResourceAmount activates either direction.
                                    if (gameController.AvaliableSpace <= AllPotentialAlerts[a].ResourceAmount)
                                        ActivateAlert(a);
                                }else
                                {
                                    if(gameController.AvaliableSpace >= AllPotentialAlerts[a].ResourceAmount)
                                        ActivateAlert(a);
                                }
                                break;
                            case Building.GiveType.Food:
                                if (AllPotentialAlerts[a].BeneathAmount)
                                {
                                    if (gameController.CurrentFoodAvaliable <= AllPotentialAlerts[a].ResourceAmount)
                                        ActivateAlert(a);
                                }
                                else
                                {
                                    if (gameController.CurrentFoodAvaliable >= AllPotentialAlerts[a].ResourceAmount)
                                        ActivateAlert(a);
                                }
                                break;
                            case Building.GiveType.Water:
                                if (AllPotentialAlerts[a].BeneathAmount)
                                {
                                    if (gameController.CurrentWaterAvaliable <= AllPotentialAlerts[a].ResourceAmount)
                                        ActivateAlert(a);
                                }
                                else
                                {
                                    if (gameController.CurrentWaterAvaliable >= AllPotentialAlerts[a].ResourceAmount)
                                        ActivateAlert(a);
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    case Alert.alertCondition.Happiness:
                        if (AllPotentialAlerts[a].BeneathAmount)
                        {
                            if (gameController.CurrentOverallHappiness <= AllPotentialAlerts[a].HappinessAmount)
                                ActivateAlert(a);
                        }
                        else
                        {
                            if (gameController.CurrentOverallHappiness >= AllPotentialAlerts[a].HappinessAmount)
                                ActivateAlert(a);
                        }
                        break;
                    case Alert.alertCondition.ChickenAmount:
                        if (AllPotentialAlerts[a].BeneathAmount)
                        {
                            // The chicken count is taken from UsedSpace.
                            if (gameController.UsedSpace <= AllPotentialAlerts[a].ChickenAmount)
                                ActivateAlert(a);
                        }
                        else
                        {
                            if (gameController.UsedSpace >= AllPotentialAlerts[a].ChickenAmount)
                                ActivateAlert(a);
                        }
                        break;
                    case Alert.alertCondition.CashAmount:
                        if (AllPotentialAlerts[a].BeneathAmount)
                        {
                            if (gameController.CurrentCash <= AllPotentialAlerts[a].CashAmount)
                                ActivateAlert(a);
                        }
                        else
                        {
                            if (gameController.CurrentCash >= AllPotentialAlerts[a].CashAmount)
                                ActivateAlert(a);
                        }
                        break;
                    case Alert.alertCondition.IncomeAmount:
                        if (AllPotentialAlerts[a].BeneathAmount)
                        {
                            if (gameController.CurrentIncome <= AllPotentialAlerts[a].IncomeAmount)
                                ActivateAlert(a);
                        }
                        else
                        {
                            if (gameController.CurrentIncome >= AllPotentialAlerts[a].IncomeAmount)
                                ActivateAlert(a);
                        }
                        break;
                    case Alert.alertCondition.TimeOfDay:

                        // Compares the current weather entry's time of day with the alert's Time;
                        // the alert can trigger again in a later frame once it is inactive and the
                        // time still matches.
                        if (weatherHandler.AllWeather[weatherHandler.CurrentWeather].TimeOfDay == AllPotentialAlerts[a].Time)
                            ActivateAlert(a);

                        break;
                    case Alert.alertCondition.Rain:

                        // Fires for any inactive, eligible rain alert while the forecast is
                        // Raining.
                        if (weatherHandler.CurrentForecast == WeatherProperties.Forecast.Raining)
                            ActivateAlert(a);

                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// PumpkinAttackEvent.instance must already be set when Start runs, since it is dereferenced
    /// here without a check.
    /// </summary>
    public void SetUpAlertEvents()
    {
        constructionHandler.OnConstruct += OnConstructEvent;
        chickenHandler.OnHatch += OnChickenHatchEvent;
        chickenHandler.OnChickenAboutToLeave += OnChickenAboutToLeave;
        chickenHandler.OnChickenLeft += OnChickenLeft;
        PumpkinAttackEvent.instance.EventStarted += OnPumpkinSmashStartEvent;
        PumpkinAttackEvent.instance.EventEnded += OnPumpkinSmashEndEvent;
        farmBoundsHandler.OnFarmLevel += OnFarmLevelEvent;

        for (int a = 0; a < AlertLength; a++)
        {
            // Each alert also gets WakeEvent, paired with SleepEvent in ResetAlertEvents.
            AllPotentialAlerts[a].WakeEvent();
        }
    }

    public void ResetAlertEvents()
    {
        constructionHandler.OnConstruct -= OnConstructEvent;
        chickenHandler.OnHatch -= OnChickenHatchEvent;
        chickenHandler.OnChickenAboutToLeave -= OnChickenAboutToLeave;
        chickenHandler.OnChickenLeft -= OnChickenLeft;
        PumpkinAttackEvent.instance.EventStarted -= OnPumpkinSmashStartEvent;
        PumpkinAttackEvent.instance.EventEnded -= OnPumpkinSmashEndEvent;
        farmBoundsHandler.OnFarmLevel -= OnFarmLevelEvent;

        for (int a = 0; a < AlertLength; a++)
        {
            AllPotentialAlerts[a].SleepEvent();
        }
    }

    /// <summary>
    /// The event handlers share one filter: matching condition, currently inactive, not an
    /// already-used one-time alert, and for WaitForAnotherAlert an other alert that has fired at
    /// least once and is now inactive. This handler then requires BuildingID to equal the
    /// constructed building's ID.
    /// </summary>
    public void OnConstructEvent(int BuildingID)
    {
        for(int a = 0; a < AlertLength; a++)
        {
            if (AllPotentialAlerts[a].AlertCondition != Alert.alertCondition.Building)
                continue;

            if (AllPotentialAlerts[a].AlertActive)
                continue;

            if (AllPotentialAlerts[a].OneTimeAlert && AllPotentialAlerts[a].AlertActivationAmount >= 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActivationAmount < 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActive)
                continue;

            if (AllPotentialAlerts[a].BuildingID == BuildingID)
                ActivateAlert(a);
        }
    }

    /// <summary>
    /// ChickenID indexes chickenHandler.Chickens, and every eligible hatch alert whose
    /// ChickenRarity matches that chicken's rarity activates.
    /// </summary>
    public void OnChickenHatchEvent(int ChickenID)
    {
        for (int a = 0; a < AlertLength; a++)
        {
            if (AllPotentialAlerts[a].AlertCondition != Alert.alertCondition.ChickenHatch)
                continue;

            if (AllPotentialAlerts[a].AlertActive)
                continue;

            if (AllPotentialAlerts[a].OneTimeAlert && AllPotentialAlerts[a].AlertActivationAmount >= 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActivationAmount < 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActive)
                continue;

            if (AllPotentialAlerts[a].ChickenRarity == chickenHandler.Chickens[ChickenID].Rarity)
                ActivateAlert(a);
        }
    }

    /// <summary>
    /// Only SpecificEvent alerts of type PumpkinSmashStart are considered; the event data is stored
    /// before ActivateAlert so it is in place if the alert displays immediately.
    /// </summary>
    public void OnPumpkinSmashStartEvent(EventData eData)
    {
        for (int a = 0; a < AlertLength; a++)
        {
            if (AllPotentialAlerts[a].AlertCondition != Alert.alertCondition.SpecificEvent)
                continue;

            if (AllPotentialAlerts[a].SpecificEventType != Alert.specificEventType.PumpkinSmashStart)
                continue;

            if (AllPotentialAlerts[a].AlertActive)
                continue;

            if (AllPotentialAlerts[a].OneTimeAlert && AllPotentialAlerts[a].AlertActivationAmount >= 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActivationAmount < 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActive)
                continue;

            pumpkinEData = eData;

            ActivateAlert(a);
        }
    }

    public void OnPumpkinSmashEndEvent(EventResults eResults)
    {
        Debug.Log("Pumpkin Smash End Event Triggered");
        // The score is added to the total before any alert is raised, so the total shown in the
        // end popup includes this run.
        gameController.AddPumpkinScoreToTotal(eResults.score);

        for (int a = 0; a < AlertLength; a++)
        {
            if (AllPotentialAlerts[a].AlertCondition != Alert.alertCondition.SpecificEvent)
                continue;

            if (AllPotentialAlerts[a].SpecificEventType != Alert.specificEventType.PumpkingSmashEnd)
                continue;

            if (AllPotentialAlerts[a].AlertActive)
                continue;

            if (AllPotentialAlerts[a].OneTimeAlert && AllPotentialAlerts[a].AlertActivationAmount >= 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActivationAmount < 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActive)
                continue;

            // Stored before ActivateAlert because DisplayAlert reads these results when an
            // InstantAlert shows at once.
            pumpkinEResults = eResults;

            ActivateAlert(a);
        }
    }

    public void OnFarmLevelEvent(int FarmLevel)
    {
        for (int a = 0; a < AlertLength; a++)
        {
            if (AllPotentialAlerts[a].AlertCondition != Alert.alertCondition.FarmLevelUp)
                continue;

            if (AllPotentialAlerts[a].AlertActive)
                continue;

            if (AllPotentialAlerts[a].OneTimeAlert && AllPotentialAlerts[a].AlertActivationAmount >= 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActivationAmount < 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActive)
                continue;

            // The threshold is inclusive: at farm level 3, eligible alerts needing levels 1, 2 and
            // 3 all activate in the same call.
            if (FarmLevel >= AllPotentialAlerts[a].NeededFarmLevel)
                ActivateAlert(a);
        }
    }

    public void OnChickenAboutToLeave(string chickenName)
    {
        for (int a = 0; a < AlertLength; a++)
        {
            if (AllPotentialAlerts[a].AlertCondition != Alert.alertCondition.ChickenAboutToLeave)
                continue;

            if (AllPotentialAlerts[a].AlertActive)
                continue;

            if (AllPotentialAlerts[a].OneTimeAlert && AllPotentialAlerts[a].AlertActivationAmount >= 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActivationAmount < 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActive)
                continue;

            // Every matching alert raised by one call shares this single name field.
            chickenLeavingName = chickenName;

            ActivateAlert(a);
        }
    }

    public void OnChickenLeft(string ChickenName)
    {
        for (int a = 0; a < AlertLength; a++)
        {
            if (AllPotentialAlerts[a].AlertCondition != Alert.alertCondition.ChickenLeft)
                continue;

            if (AllPotentialAlerts[a].AlertActive)
                continue;

            if (AllPotentialAlerts[a].OneTimeAlert && AllPotentialAlerts[a].AlertActivationAmount >= 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActivationAmount < 1)
                continue;

            if (AllPotentialAlerts[a].WaitForAnotherAlert && AllPotentialAlerts[AllPotentialAlerts[a].OtherAlertID].AlertActive)
                continue;

            chickenLeftName = ChickenName;

            ActivateAlert(a);
        }
    }

    /// <summary>
    /// Recomputes the three side indicators from the list counts; a count's text is rewritten only
    /// while its indicator is visible.
    /// </summary>
    public void UpdateAlertHolder()
    {
        // With no active catalogue alerts, all three indicators are hidden without checking the
        // type lists.
        if (CurrentAlerts.Count <= 0)
        {
            ImportantAlertSideUI.SetActive(false);
            TipsAlertSideUI.SetActive(false);
            InfoAlertSideUI.SetActive(false);
            return;
        }

        if (ImportantAlerts.Count > 0)
        {
            ImportantAlertSideUI.SetActive(true);
            ImportantAlertAmountUI.text = ImportantAlerts.Count.ToString();
        }else
        {
            ImportantAlertSideUI.SetActive(false);
        }

        if (TipsAlerts.Count > 0)
        {
            TipsAlertSideUI.SetActive(true);
            TipsAlertAmountUI.text = TipsAlerts.Count.ToString();
        }else
        {
            TipsAlertSideUI.SetActive(false);
        }

        if (InfoAlerts.Count > 0)
        {
            InfoAlertSideUI.SetActive(true);
            InfoAlertAmountUI.text = InfoAlerts.Count.ToString();
        }else
        {
            InfoAlertSideUI.SetActive(false);
        }
    }

    /// <summary>
    /// Looks up the alert by its index in the catalogue.
    /// </summary>
    public void DisplayAlert(int toDisplayID)
    {
        DisplayAlert(AllPotentialAlerts[toDisplayID]);
    }

    /// <summary>
    /// Does nothing during the tutorial or while usingTargetCam is set. Otherwise it clears every
    /// panel and paging button, then enables only those that fit the alert's type, position and
    /// condition.
    /// </summary>
    public void DisplayAlert(Alert theAlert)
    {
        if (tutorialHandler.gameObject.activeSelf && tutorialHandler.InTutorial)
            return;

        if (gameController.usingTargetCam)
            return;

        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);

        AlertPopupPrevButton.SetActive(false);
        AlertPopupNextButton.SetActive(false);
        TipsAlertPopupUI.SetActive(false);
        InfoAlertPopupUI.SetActive(false);
        ImportantAlertPopupUI.SetActive(false);

        switch (theAlert.AlertType)
        {
            case Alert.alertType.Important:
                ImportantAlertPopupUI.SetActive(true);
                // The warning alert is kept out of paging because it is never in ImportantAlerts.
                if(theAlert != WarningAlert)
                { 
                    PopupAlertSectionID = ImportantAlerts.IndexOf(theAlert);
                    // Worked example: with three entries and the shown alert at index 1, both
                    // buttons appear; at index 0 only next appears; at index 2 only previous
                    // appears.
                    if (ImportantAlerts.Count > 1)
                    {
                        if (PopupAlertSectionID + 1 < ImportantAlerts.Count)
                            AlertPopupNextButton.SetActive(true);
                        if (PopupAlertSectionID - 1 >= 0)
                            AlertPopupPrevButton.SetActive(true);
                    }
                }
                break;
            case Alert.alertType.Tip:
                TipsAlertPopupUI.SetActive(true);
                PopupAlertSectionID = TipsAlerts.IndexOf(theAlert);
                if (TipsAlerts.Count > 1)
                {
                    if (PopupAlertSectionID + 1 < TipsAlerts.Count)
                        AlertPopupNextButton.SetActive(true);
                    if (PopupAlertSectionID - 1 >= 0)
                        AlertPopupPrevButton.SetActive(true);
                }
                break;
            case Alert.alertType.Info:
                InfoAlertPopupUI.SetActive(true);
                PopupAlertSectionID = InfoAlerts.IndexOf(theAlert);
                if (InfoAlerts.Count > 1)
                {
                    if (PopupAlertSectionID + 1 < InfoAlerts.Count)
                        AlertPopupNextButton.SetActive(true);
                    if (PopupAlertSectionID - 1 >= 0)
                        AlertPopupPrevButton.SetActive(true);
                }
                break;
            // Warning-type alerts use the important panel, get no paging, and leave
            // PopupAlertSectionID unchanged.
            case Alert.alertType.Warning:
                ImportantAlertPopupUI.SetActive(true);
                break;
            default:
                break;
        }

        // DismissAlert, NextAlert, PrevAlert and StartPumpkinEvent all act on this ID.
        PopupAlertID = theAlert.AlertID;
        AlertNameUI.text = theAlert.AlertName;
        AlertContentsUI.text = theAlert.AlertContent;

        // Chooses the button set and, for the listed conditions, replaces the body text with
        // runtime values.
        if(theAlert.AlertCondition == Alert.alertCondition.SpecificEvent)
        {
            if(theAlert.SpecificEventType == Alert.specificEventType.PumpkinSmashStart)
            {
                AlertAcceptButton.SetActive(false);
                AlertStartEventButton.SetActive(true);
                AlertDismissEventButton.SetActive(true);
            }

            if(theAlert.SpecificEventType == Alert.specificEventType.PumpkingSmashEnd)
            {
                AlertStartEventButton.SetActive(false);
                AlertDismissEventButton.SetActive(false);
                AlertAcceptButton.SetActive(true);
                // The reward is score × 50 × (1 + CurrentFarmLevel); for example, a score of 12 at
                // farm level 2 gives 12 × 50 × 3 = 1800.
                AlertContentsUI.text = string.Format("You got {0} score! We're rewarding you with {1}! Your overall score is {2}!", pumpkinEResults.score, GameController.FormatNumber((pumpkinEResults.score * (50 * (1 + farmBoundsHandler.CurrentFarmLevel)))), gameController.TotalPumpkinSmashScore);
                // Listeners are cleared first so that showing this alert repeatedly registers only
                // one cash grant; the listener reads the farm level again when it runs.
                theAlert.DismissEvent.RemoveAllListeners();
                theAlert.DismissEvent.AddListener(delegate
                {
                    gameController.AddCash((pumpkinEResults.score * (50 * (1 + farmBoundsHandler.CurrentFarmLevel))));
                });

                // The weather handler is told the event finished when the end alert is shown, not
                // when it is dismissed.
                weatherHandler.FinishedPumpkinSmash();
            }
        } else if(theAlert.AlertCondition == Alert.alertCondition.ChickenAboutToLeave)
        {
            AlertAcceptButton.SetActive(true);
            AlertStartEventButton.SetActive(false);
            AlertDismissEventButton.SetActive(false);
            // Uses the name captured by OnChickenAboutToLeave.
            AlertContentsUI.text = string.Format("{0} is about to leave your farm! Get your happiness above -10 to stop her leaving!", chickenLeavingName);
        }else if(theAlert.AlertCondition == Alert.alertCondition.ChickenLeft)
        {
            AlertAcceptButton.SetActive(true);
            AlertStartEventButton.SetActive(false);
            AlertDismissEventButton.SetActive(false);
            AlertContentsUI.text = string.Format("{0} has left your farm! Get your happiness above -10 to stop more chickens leaving!", chickenLeftName);
        }
        else
        {
            // In this class, only a pumpkin-start alert hides the accept button, so this restores
            // the normal single-button layout after one.
            if (!AlertAcceptButton.activeSelf)
            {
                AlertStartEventButton.SetActive(false);
                AlertDismissEventButton.SetActive(false);
                AlertAcceptButton.SetActive(true);
            }
        }

        AlertPopup.gameObject.SetActive(true);
    }

    /// <summary>
    /// Dismissing the warning takes priority. Otherwise the displayed catalogue alert is
    /// deactivated only if it is still active and has RemoveAfterDismiss; all other alerts just
    /// close the popup and stay on the side counters.
    /// </summary>
    public void DismissAlert()
    {
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
        AlertPopup.gameObject.SetActive(false);

        if (WarningAlert.AlertActive)
        {
            WarningAlert.DeactivateAlert();
            if(DismissedAlert != null)
            {
                // Passing -1 and true is what lets CheckForEventAlert tell a warning dismissal
                // apart from a catalogue one.
                DismissedAlert(-1, true);
            }
        }
        else if(!WarningAlert.AlertActive && AllPotentialAlerts[PopupAlertID].AlertActive && AllPotentialAlerts[PopupAlertID].RemoveAfterDismiss)
        {
            DeactivateAlert(PopupAlertID);
            if (DismissedAlert != null)
            {
                DismissedAlert(PopupAlertID, false);
            }
        }

        ViewingFromManualPress = false;
    }

    /// <summary>
    /// Uses the displayed alert's type list and its stored position, then shows the following entry
    /// by ID, which recomputes the position and buttons.
    /// </summary>
    public void NextAlert()
    {
        switch(AllPotentialAlerts[PopupAlertID].AlertType)
        {
            case Alert.alertType.Important:
                if (PopupAlertSectionID + 1 > ImportantAlerts.Count)
                    DismissAlert();
                else
                    DisplayAlert(ImportantAlerts[PopupAlertSectionID + 1].AlertID);
                break;
            case Alert.alertType.Tip:
                if (PopupAlertSectionID + 1 > TipsAlerts.Count)
                    DismissAlert();
                else
                    DisplayAlert(TipsAlerts[PopupAlertSectionID + 1].AlertID);
                break;
            case Alert.alertType.Info:
                if (PopupAlertSectionID + 1 > InfoAlerts.Count)
                    DismissAlert();
                else
                    DisplayAlert(InfoAlerts[PopupAlertSectionID + 1].AlertID);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Relies on the previous button being visible only when the position is at least 1.
    /// </summary>
    public void PrevAlert()
    {
        switch (AllPotentialAlerts[PopupAlertID].AlertType)
        {
            case Alert.alertType.Important:
                DisplayAlert(ImportantAlerts[PopupAlertSectionID - 1].AlertID);
                break;
            case Alert.alertType.Tip:
                DisplayAlert(TipsAlerts[PopupAlertSectionID - 1].AlertID);
                break;
            case Alert.alertType.Info:
                DisplayAlert(InfoAlerts[PopupAlertSectionID - 1].AlertID);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Opens the first important alert; the side indicator behind it is shown only when the list is
    /// non-empty.
    /// </summary>
    public void OpenImportantAlerts()
    {
        ViewingFromManualPress = true;
        DisplayAlert(ImportantAlerts[0].AlertID);
    }

    public void OpenTipsAlerts()
    {
        ViewingFromManualPress = true;
        DisplayAlert(TipsAlerts[0].AlertID);
    }

    public void OpenInfoAlerts()
    {
        ViewingFromManualPress = true;
        DisplayAlert(InfoAlerts[0].AlertID);
    }

    /// <summary>
    /// Copies state index by index, so AlertSaves and AllPotentialAlerts must line up position for
    /// position.
    /// </summary>
    public void SaveAlerts()
    {
        for(int a = 0; a < AlertSaves.Length; a++)
        {
            AlertSaves[a].AlertActive = AllPotentialAlerts[a].AlertActive;
            AlertSaves[a].AlertActivationAmount = AllPotentialAlerts[a].AlertActivationAmount;
        }
    }

    public void LoadAlerts(UserData data)
    {
        // Lists are emptied first because ActivateAlert only appends; loading twice without this
        // would duplicate entries and inflate the side counters. The alerts raised before the load
        // are no longer active, so they can be raised again.
        CurrentAlerts.Clear();
        ImportantAlerts.Clear();
        TipsAlerts.Clear();
        InfoAlerts.Clear();
        // Flags are reset directly rather than through DeactivateAlert, so Alert.DeactivateAlert
        // is not called and the saves are not rewritten here.
        for (int a = 0; a < AllPotentialAlerts.Length; a++)
        {
            AllPotentialAlerts[a].AlertActive = false;
        }

        // The loaded array replaces AlertSaves, so the writes made by ActivateAlert below land in
        // the loaded entries.
        AlertSaves = data.iUser.alertSaves;
        for (int a = 0; a < AlertSaves.Length; a++)
        {
            // Activation counts are restored for every saved alert before any activation, so
            // one-time and waiting checks see the loaded history.
            AllPotentialAlerts[AlertSaves[a].AlertID].AlertActivationAmount = AlertSaves[a].AlertActivationAmount;
            if (AlertSaves[a].AlertActive)
            {
                // Goes through ActivateAlert, so during the tutorial a saved active alert stays
                // inactive, and InstantAlert ones open the popup on load.
                ActivateAlert(AlertSaves[a].AlertID);
            }
        }
    }

    /// <summary>
    /// Removes the displayed pumpkin-start alert without raising DismissedAlert, closes the popup,
    /// notifies the weather handler, then hands the event to GlobalEventManager.
    /// </summary>
    public void StartPumpkinEvent()
    {
        DeactivateAlert(PopupAlertID);
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
        AlertPopup.gameObject.SetActive(false);
        ViewingFromManualPress = false;

        weatherHandler.StartedPumpkinSmash();

        // Called with a default EventData.
        gameController.DisableFarmName(default(EventData));

        GlobalEventManager.instance.PlayerBegunEvent(PumpkinAttackEvent.instance);
    }

    /// <summary>
    /// Runs after every dismissal that raises DismissedAlert, but acts only on a warning dismissal
    /// while the current event is Halloween.
    /// </summary>
    public void CheckForEventAlert(int _alertID, bool _warningAlert)
    {
        if (gameController.currentEvent == ChickenLegendary.eventType.None)
            return;

        if(_warningAlert && gameController.currentEvent == ChickenLegendary.eventType.Halloween)
        {
            // When the HalloweenAlert key is absent or 0, the warning is shown and the key is set
            // to 1. Dismissing that new warning calls this again, and the stored 1 stops it from
            // repeating.
            if(PlayerPrefs.HasKey("HalloweenAlert"))
            {
                if(PlayerPrefs.GetInt("HalloweenAlert") == 0)
                {
                    ActivateWarningAlert("The Cluckening", "Get ready for The Cluckening! Watch out for spooky visitors, and make sure to check out the new Legends Mission tab!");
                    PlayerPrefs.SetInt("HalloweenAlert", 1);
                }
            }else
            {
                ActivateWarningAlert("The Cluckening", "Get ready for The Cluckening! Watch out for spooky visitors, and make sure to check out the new Legends Mission tab!");
                PlayerPrefs.SetInt("HalloweenAlert", 1);
            }
        }
    }

    /// <summary>
    /// Inspector button that passes the pumpkin event to GlobalEventManager's info display.
    /// </summary>
    [Button]
    public void TEMPStartPumpkin()
    {
        GlobalEventManager.instance.DisplayEventInfo(PumpkinAttackEvent.instance);
    }

    /// <summary>
    /// Inspector button that builds one save per catalogue alert in array order, copying AlertID so
    /// LoadAlerts can map each entry back.
    /// </summary>
    [Button]
    public void SetupAlertSaves()
    {
        AlertSaves = new AlertSave[AllPotentialAlerts.Length];
        for(int a = 0; a < AllPotentialAlerts.Length; a++)
        {
            AlertSaves[a] = new AlertSave();
            AlertSaves[a].AlertActive = AllPotentialAlerts[a].AlertActive;
            AlertSaves[a].AlertID = AllPotentialAlerts[a].AlertID;
            AlertSaves[a].AlertActivationAmount = AllPotentialAlerts[a].AlertActivationAmount;
        }
    }

    /// <summary>
    /// Inspector button that resets the key, so the next warning dismissal during Halloween shows
    /// the Halloween warning again.
    /// </summary>
    [Button]
    public void ResetHalloweenAlert()
    {
        PlayerPrefs.SetInt("HalloweenAlert", 0);
    }
}
