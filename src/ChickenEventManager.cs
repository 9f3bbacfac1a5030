using UnityEngine;

/// <summary>
/// Lets a chicken answer the events of the legendary chickens on the farm: when a legendary starts
/// its event, this chicken goes into the state the legendary asks for.
/// </summary>
public class ChickenEventManager : MonoBehaviour
{
	private ChickenAI ai;

	private void Awake()
	{
		ai = GetComponent<ChickenAI>();
		AIManager.NewLegendaryChicken += AIManager_NewLegendaryChicken;
		AIManager.LegendaryHasLeft += AIManager_LegendaryHasLeft;
	}

	private void OnDestroy()
	{
		AIManager.NewLegendaryChicken -= AIManager_NewLegendaryChicken;
		AIManager.LegendaryHasLeft -= AIManager_LegendaryHasLeft;
		for (int i = 0; i < AIManager.activeLegendary.Count; i++)
		{
			AIManager_LegendaryHasLeft(AIManager.activeLegendary[i]);
		}
	}

	/// <summary>
	/// Also called directly for the legendaries already on the farm when this chicken arrives;
	/// hooking twice is avoided. A legendary does not answer its own event.
	/// </summary>
	public void AIManager_NewLegendaryChicken(LegendaryChickenAI legendary)
	{
		if (legendary == ai)
			return;
		legendary.theEvent -= Legendary_theEvent;
		legendary.theEvent += Legendary_theEvent;
	}

	private void AIManager_LegendaryHasLeft(LegendaryChickenAI legendary)
	{
		legendary.theEvent -= Legendary_theEvent;
	}

	private void Legendary_theEvent(IState toGoTo, IChickenEvent theEvent)
	{
		ai.ChangeState(toGoTo);
	}
}
