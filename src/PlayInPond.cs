/// <summary>
/// PlayInPark in a pond: the chicken swims from point to point. Swim stays on until Wander turns
/// it off.
/// </summary>
public class PlayInPond : PlayInPark
{
	public static PlayInPond instance = new PlayInPond();

	public PlayInPond() : base()
	{
		nameId = "PlayInPond";
		typeNeeded = AIInteractionEnum.Pond;
	}

	protected override void AtPoint(ChickenAI ai)
	{
		ai.EnableAnimation("Swim");
	}
}
