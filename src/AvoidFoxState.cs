/*
 * Makes a chicken flap and run between random spots at a raised speed of 2. StartState applies the
 * faster stats and picks the first random target. TickState picks a new random target whenever one
 * is reached. EndState sets the speed back to 1 and keeps the same force and acceleration values.
 */
using UnityEngine;

public class AvoidFoxState : IState
{
    public static AvoidFoxState instance = new AvoidFoxState();

    public string NameID { get; } = "AvoidFox";
    public void EndState(ChickenAI ai)
    {
        ai.Movement.Stats.maxForce = 6;
        ai.Movement.Stats.timeToReachTargetSpeed = .5f;
        ai.Movement.Stats.currentSpeed = 1;
    }

    public void OnTrigger(ChickenAI ai, Collider other, bool enter)
    {
        // Leaving a collider tagged Ghost resets the movement stats through EndState.
        if (other.transform.CompareTag("Ghost") && !enter)
        {
            EndState(ai);
        }
    }

    public void StartState(ChickenAI ai)
    {
        ai.Movement.MoveWanderTargetToRandomLocation();
        ai.RequestPath();
        ai.ResumeMovement();
        ai.MyAnim.EnableAnimation("IsFlapping");
        ai.Movement.Stats.currentSpeed = 2;
        ai.Movement.Stats.maxForce = 6;
        ai.Movement.Stats.timeToReachTargetSpeed = .5f;


    }

    public void TickState(ChickenAI ai)
    {
        if (ai.AtWantedLocation())
        {
            // Reaching one random spot immediately picks the next one and asks for a new path.
            ai.Movement.MoveWanderTargetToRandomLocation();
            ai.RequestPath();
        }
        AnimatorStateInfo info = ai.MyAnim.myAnimator.GetCurrentAnimatorStateInfo(0);

        if (info.tagHash == Animator.StringToHash("Flap"))
        {
            if (info.normalizedTime > 0.8f)
            {

            }
        }
    }
}
