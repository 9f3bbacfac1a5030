/// <summary>
/// What a finished event hands to its listeners.
/// </summary>
public struct EventResults
{
    public int score;

    public EventResults(int score)
    {
        this.score = score;
    }
}
