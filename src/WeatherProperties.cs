using System;

/// <summary>
/// One possible forecast of a day; Chance is its weight when the day's forecast is drawn.
/// </summary>
[Serializable]
public class WeatherProperties
{
    public enum Forecast { Sunny, Raining }

    public Forecast forecast;
    public int Chance;
}
