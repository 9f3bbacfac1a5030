using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One alert of AlertManager: what it is, the condition that raises it and its state. AlertID is
/// its index in AlertManager.AllPotentialAlerts.
/// </summary>
[System.Serializable]
public class Alert
{
    public enum alertType { Important, Tip, Info, Warning }
    public enum alertCondition { Resource, Happiness, ChickenAmount, CashAmount, IncomeAmount, TimeOfDay, Rain, Building, ChickenHatch, SpecificEvent, FarmLevelUp, ChickenAboutToLeave, ChickenLeft }
    public enum specificEventType { PumpkinSmashStart, PumpkingSmashEnd }

    public int AlertID;
    public string AlertName;
    [TextArea]
    public string AlertContent;
    public alertType AlertType;

    public alertCondition AlertCondition;
    public bool BeneathAmount;
    public Building.GiveType ResourceType;
    public int ResourceAmount;
    public int HappinessAmount;
    public int ChickenAmount;
    public long CashAmount;
    public int IncomeAmount;
    public WeatherTimeOfDayProperties.Time Time;
    public int BuildingID;
    public Chicken.ChickenRarity ChickenRarity;
    public int NeededFarmLevel;
    public specificEventType SpecificEventType;

    public bool AutomaticDismiss;
    public bool OneTimeAlert;
    public bool WaitForAnotherAlert;
    public int OtherAlertID;
    public bool InstantAlert;
    public bool RemoveAfterDismiss;

    public bool AlertActive;
    public int AlertActivationAmount;
    public UnityEvent DismissEvent = new UnityEvent();

    public void ActivateAlert()
    {
        AlertActive = true;
        AlertActivationAmount++;
    }

    /// <summary>
    /// Dismissing the alert runs what DismissEvent holds, such as a reward.
    /// </summary>
    public void DeactivateAlert()
    {
        AlertActive = false;
        DismissEvent.Invoke();
    }

    public void WakeEvent()
    {
        if (DismissEvent == null)
            DismissEvent = new UnityEvent();
    }

    /// <summary>
    /// Drops the listeners AlertManager added while it ran, so none outlives it.
    /// </summary>
    public void SleepEvent()
    {
        DismissEvent.RemoveAllListeners();
    }
}
