/// <summary>
/// A Perch variant for bath interaction points. It adds a 10-second wait after the base start. Wash
/// is switched off once the wait elapses, but is switched back on in the same tick while isPerching
/// stays true. EndState always switches Wash off before the base cleanup.
/// </summary>
public class TakeBath : Perch
{
    public static TakeBath instance = new TakeBath(AIInteractionEnum.Bath);

	public TakeBath (AIInteractionEnum type) : base()
	{
		nameId = "TakeBath";
		typeNeeded = type;
	}

	public override void StartState(ChickenAI ai)
	{
		base.StartState(ai);
		ai._timeToWait = 10f;
	}

	public override void TickState(ChickenAI ai)
	{
		if(ai.WaitedLongEnough())
        {
			ai.MyAnim.DisableAnimation("Wash");
		}

		base.TickState(ai);

		if(ai.isPerching)
		{
			ai.MyAnim.EnableAnimation("Wash");
		}
	}

	public override void EndState(ChickenAI ai)
	{
		ai.MyAnim.DisableAnimation("Wash");
		base.EndState(ai);
	}
}
