using System;

/// <summary>
/// Settings of one global event, matched to the event by name: its chance in percent per roll,
/// how long it runs and the cool-down after it (seconds), and the text of its prompt.
/// </summary>
[Serializable]
public struct EventData
{
    public string name;
    public int Chance;
    public float eventTime;
    public float coolDown;
    public string description;
}
