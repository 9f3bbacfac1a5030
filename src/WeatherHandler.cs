using UnityEngine;

/// <summary>
/// The farm's day and weather. AllWeather holds the parts of a day in order; the shader lights
/// ("LightA", "LightB", "LightTime", as WadesLighting names them) blend from the current part's
/// colour to the next one's over the part's Duration. Each new day counts in TotalDays and draws a
/// forecast from Forecasts by Chance; rain plays its ambient sound.
/// </summary>
public class WeatherHandler : MonoBehaviour
{
    public static WeatherHandler instance;

    public GameController gameController;

    public WeatherTimeOfDayProperties[] AllWeather;
    public WeatherProperties[] Forecasts;

    public int CurrentWeather;
    public WeatherProperties.Forecast CurrentForecast;
    public float CurrentWeatherTime;

    public Color fromWeatherColor;
    public Color toWeatherColor;

    public int RainAmbientSoundID;
    bool rainPlaying;

    // The clock stands still during the pumpkin smash, which is played in night light.
    public bool InPumpkinSmash;

    void Awake()
    {
        instance = this;
        SetLights();
    }

    void Update()
    {
        // Checked here rather than on load, so the audio manager has started.
        if ((CurrentForecast == WeatherProperties.Forecast.Raining) != rainPlaying)
        {
            rainPlaying = !rainPlaying;
            if (rainPlaying)
                AudioManager.instance.PlayAmbient(RainAmbientSoundID, true);
            else
                AudioManager.instance.StopAmbient(RainAmbientSoundID, true);
        }

        if (InPumpkinSmash)
            return;

        CurrentWeatherTime += Time.deltaTime;

        if (CurrentWeatherTime >= AllWeather[CurrentWeather].Duration)
        {
            CurrentWeatherTime = 0;
            CurrentWeather++;

            if (CurrentWeather >= AllWeather.Length)
            {
                CurrentWeather = 0;
                NewDay();
            }

            SetLights();
        }

        Shader.SetGlobalFloat("LightTime", CurrentWeatherTime / AllWeather[CurrentWeather].Duration);
    }

    void NewDay()
    {
        // The training centre has a weather handler but no game controller.
        if (gameController)
            gameController.TotalDays++;

        int totalChance = 0;
        for (int i = 0; i < Forecasts.Length; i++)
            totalChance += Forecasts[i].Chance;

        int roll = Random.Range(0, totalChance);
        for (int i = 0; i < Forecasts.Length; i++)
        {
            roll -= Forecasts[i].Chance;
            if (roll < 0)
            {
                CurrentForecast = Forecasts[i].forecast;
                break;
            }
        }
    }

    void SetLights()
    {
        fromWeatherColor = AllWeather[CurrentWeather].LightColor;
        toWeatherColor = AllWeather[(CurrentWeather + 1) % AllWeather.Length].LightColor;

        Shader.SetGlobalColor("LightA", fromWeatherColor);
        Shader.SetGlobalColor("LightB", toWeatherColor);
        Shader.SetGlobalFloat("LightTime", CurrentWeatherTime / AllWeather[CurrentWeather].Duration);
    }

    /// <summary>
    /// A new farm starts at the beginning of the first day with the first forecast.
    /// </summary>
    public void FirstPlaySetup()
    {
        CurrentWeather = 0;
        CurrentWeatherTime = 0;
        CurrentForecast = default(WeatherProperties.Forecast);
        SetLights();
    }

    /// <summary>
    /// The save keeps the part of the day, not the time into it, so that part starts again.
    /// </summary>
    public void LoadWeather(int currentWeather, WeatherProperties.Forecast forecast)
    {
        CurrentWeather = currentWeather;
        CurrentForecast = forecast;
        CurrentWeatherTime = 0;
        SetLights();
    }

    public void StartedPumpkinSmash()
    {
        InPumpkinSmash = true;

        for (int i = 0; i < AllWeather.Length; i++)
        {
            if (AllWeather[i].TimeOfDay == WeatherTimeOfDayProperties.Time.Night)
            {
                Shader.SetGlobalColor("LightA", AllWeather[i].LightColor);
                Shader.SetGlobalFloat("LightTime", 0f);
                break;
            }
        }
    }

    public void FinishedPumpkinSmash()
    {
        InPumpkinSmash = false;
        SetLights();
    }
}
