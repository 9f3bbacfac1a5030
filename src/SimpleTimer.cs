/// <summary>
/// Type of PestEvent's timer field, which the event never uses (it times itself with TimeOfDay).
/// </summary>
public class SimpleTimer
{
}
