/*
 * Extends the chicken AI with a farm-entry state, a hover toggle and a shared-event hook.
 * Main-menu chickens skip the base Start and Update entirely. Otherwise each frame runs the base
 * Update and keeps hover on only while a chicken whose name contains "Popahkay" is grounded. It
 * then resumes movement once its global event is active, everyone is ready and its rigidbody is
 * still kinematic.
 */
using UnityEngine;
using System;
using System.Linq;
using Sirenix.OdinInspector;

public class LegendaryChickenAI : ChickenAI
{
	public delegate void EventTrigger(IState toGoTo, IChickenEvent theEvent);
	public event EventTrigger theEvent;
	private Hover hoverScript;
	private IChickenEvent myGlobalEvent;


	protected override void Start(){
		// Fetched before the main-menu return, so menu chickens hold it too.
		hoverScript = GetComponent<Hover>();
		if(isMainMenuChick)
			return;
		base.Start();
	}

	[Button]
	public void EnterTheFarm(){
		ChangeState(EnterFarm.instance);
	}
	protected override void AddStates(){
		// EnterFarm is listed ahead of the base states.
		states.Add(EnterFarm.instance);
		base.AddStates();
	}

	protected override void Update(){
		if(isMainMenuChick)
			return;
		base.Update();
		if(ThisChicken != null && ThisChicken.Name.Contains("Popahkay")){
			if(isFlying)
				hoverScript.shouldHover = false;
			else
				hoverScript.shouldHover = true;
		}

		if(myGlobalEvent == null)
			return;

		if (myGlobalEvent.IsActive() && myGlobalEvent.EveryoneReady() && Movement.myRigidbody.isKinematic)
        {
            ResumeMovement();
        }
	}

	public void StartEvent(IState toGoTo){
		if(theEvent != null)
			theEvent.Invoke(toGoTo, myGlobalEvent);
	}

	public bool IsMyEvent(IChickenEvent e)
	{
		return myGlobalEvent == e;
	}
}
