using UnityEngine;

/// <summary>
/// The fox raid: a fresh copy of the scene's fox comes in through the gate and hunts chickens
/// until it leaves again; the event ends when the fox is back in its den.
/// </summary>
public class FoxAttack : ChickenEventBase
{
    public static FoxAttack instance = new FoxAttack();

    private FoxScript fox;
    private int taken;

    public FoxAttack()
    {
        nameID = "FoxAttack";
    }

    protected override bool StartEvent()
    {
        // A farm without chickens gets no raid.
        if (AIManager.activeOnFarm.Count <= 0)
        {
            return false;
        }
        // A fox that has left once stays leaving, so each raid has a copy of its own in the den.
        fox = Object.Instantiate(GlobalEventManager.instance.foxInScene.GetComponent<FoxScript>(), GlobalEventManager.instance.foxInScene.transform.parent);
        fox.gameObject.SetActive(true);
        fox.BeginMoveToGate();
        taken = 0;
        return base.StartEvent();
    }

    /// <summary>
    /// A bite lands when the fox's attack trigger is out and the hunted chicken is within its
    /// attack distance; that chicken is lost.
    /// </summary>
    public override void TickEvent()
    {
        Transform target = fox.currentTarget;
        if (target == null || !fox.trigger.activeSelf || Vector3.Distance(target.position, fox.transform.position) > fox.attackDst)
        {
            return;
        }
        // While leaving, the target is the gate point, which has no chicken.
        ChickenAI ai = target.GetComponent<ChickenAI>();
        if (ai == null)
        {
            return;
        }
        fox.TargetTaken(target);
        LoseChicken(ai);
        taken++;
    }

    /// <summary>
    /// Tapping the hunted chicken snatches it away; the fox looks for another and is more likely to
    /// give up.
    /// </summary>
    public void ChickenSelected(ChickenAI ai)
    {
        if (fox.currentTarget == ai.myTransform)
        {
            fox.TargetTaken(ai.myTransform);
        }
    }

    /// <summary>
    /// Tapping the fox drives it off the farm.
    /// </summary>
    public void FoxSelected(FoxScript fox)
    {
        fox.ExitFarm();
    }

    /// <summary>
    /// Called by the fox once it is back at its den and has switched itself off; its copy goes.
    /// </summary>
    public void DisableFox(FoxScript fox)
    {
        Object.Destroy(fox.gameObject);
        if (!isActive)
        {
            return;
        }
        // The score is the number of chickens the fox took.
        _results = new EventResults(taken);
        EndEvent();
    }
}
