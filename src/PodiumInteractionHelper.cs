/// <summary>
/// The helper of a race's podium: places are handed out in point order, so the first chicken to
/// register gets the first point.
/// </summary>
public class PodiumInteractionHelper : InteractionHelperBase
{
	protected override int NextPointIndex()
	{
		return 0;
	}
}
