/*
 * Freezes a chicken while it is selected in a menu. Movement stops and the target is pinned to the
 * chicken's current position; the tick and exit do nothing.
 */
using UnityEngine;

public class ChickenSelectedInMenu : IState
{
    public static ChickenSelectedInMenu instance = new ChickenSelectedInMenu();

    public string NameID { get; } = "SelectedInMenu";
    public void EndState(ChickenAI ai)
    {
        
    }

    public void OnTrigger(ChickenAI ai, Collider other, bool enter)
    {
        
    }

    public void StartState(ChickenAI ai)
    {
        ai.StopMovement();
        ai.Movement.MoveWanderTargetToLocation(ai.myTransform.position, false);
        ai.changeState = false;
    }

    public void TickState(ChickenAI ai)
    {
    }
}
