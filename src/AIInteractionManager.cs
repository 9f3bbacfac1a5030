/// <summary>
/// Entry point for chickens booking interaction points; a null helper books nothing.
/// </summary>
public static class AIInteractionManager
{
	/// <summary>
	/// False when there is no helper or every one of its points is already booked.
	/// </summary>
	public static bool RegisterAIToHelper(IInteractionHelper helper, ChickenAI ai)
	{
		return helper != null && helper.RegisterAIToHelper(ai);
	}

	/// <summary>
	/// Null when there is no helper, the chicken is not registered with it, or no point is free.
	/// </summary>
	public static AIInteractionPoint GetPoint(IInteractionHelper helper, ChickenAI ai)
	{
		return helper == null ? null : helper.GetPoint(ai);
	}

	public static void UnRegisterAIToHelper(IInteractionHelper helper, ChickenAI ai)
	{
		if (helper != null)
		{
			helper.UnRegisterAIToHelper(ai);
		}
	}
}
