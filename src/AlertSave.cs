/*
 * Serializable record of one alert's ID, active flag and activation count.
 */
using UnityEngine;

[System.Serializable]
public class AlertSave
{
    public int AlertID;
    public bool AlertActive;
    public int AlertActivationAmount;

}
