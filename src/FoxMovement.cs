using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

public class FoxMovement : AIMovementBase {
    Animator myAnim;
    public float normalizedSpeed;
    public FoxMovement(IAI myAI) : base(myAI)
    {
        myAnim = myAI.MyAnim.myAnimator;
    }
    public override void FixedUpdate(bool lockMovement)
    {
        base.FixedUpdate(lockMovement);

        // calculate the angle between forward and our velocity 0 is ahead, 180 is behind
        float angleToVelocity = Vector3.Dot(myTransform.forward, myRigidbody.velocity.normalized);
        // clamp to max 90 degrees so we don't go into negative values
        angleToVelocity = Mathf.Min(Mathf.Acos(angleToVelocity) * Mathf.Rad2Deg, 90);
        // Maps the clamped angle onto 0..1, e.g. 45° gives 0.5 and 90° gives 1.
        float forwardSpeed = angleToVelocity / 90;
        // avoid tiny movements
        if (forwardSpeed < 0.1f || myRigidbody.velocity.magnitude < 1)
            forwardSpeed = 0;

        // crossproduct y gives us the amount we want to rotate and its sign tells us the direction
        float angularSpeed = Vector3.Cross(myTransform.forward, myRigidbody.velocity).normalized.y;

        // normalize the speed between 0-1
        normalizedSpeed = Mathf.Min(((myRigidbody.velocity.magnitude / Stats.currentSpeed)), 1);

        // send the values to the animator
        myAnim.SetFloat("MovingX", forwardSpeed * angularSpeed);
        // Velocity at or above the current speed gives 1, and half of it gives 0.5.
        myAnim.SetFloat("MovingY", normalizedSpeed);
    }
   
}
