using System;
using UnityEngine;

/// <summary>
/// One part of the day (WeatherHandler.AllWeather): how long it lasts in seconds and the light
/// colour at its start.
/// </summary>
[Serializable]
public class WeatherTimeOfDayProperties
{
    public enum Time { Day, Night }

    public Time TimeOfDay;
    public float Duration;
    public Color LightColor;
}
