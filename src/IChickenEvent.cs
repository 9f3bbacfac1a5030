/// <summary>
/// A farm event that GlobalEventManager can offer, start and tick.
/// </summary>
public interface IChickenEvent
{
    string nameID { get; }
    EventData data { get; set; }

    bool BeginEvent();
    bool IsActive();
    bool InCooldown();
    void UpdateEvent();
    void DisplayEventInfo();
    bool EveryoneReady();
}
