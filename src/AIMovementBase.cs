/*
 * Moves a Rigidbody-driven AI with steering forces. AgentVehicle sums the weighted steering
 * behaviours found on the AI's children into one force. CalculateForce turns that force into an
 * acceleration and builds up a target velocity, capped by the AIStats limits. ApplyForce then sets
 * the body to that velocity with a VelocityChange. Rotation turns only about the vertical axis,
 * toward the body's motion or toward a point being targeted. Pathfinding goes through an
 * AStarMovement assigned to aStar from outside; Update also needs SetWanderTarget to have been
 * called first.
 */
using UnityEngine;

public class AIMovementBase : IMovementManager {
    protected IAI thisAI;
    private Transform wanderTarget;
    public bool usingAStar;
    public bool targetingObject;
    private Vector3 targetPoint;
    public Rigidbody buddy;
    /// <summary>
    /// While set, FixedUpdate applies no steering, so the dash from Attack is not overwritten;
    /// StopAttack clears it.
    /// </summary>
    private bool attacking;

    /// <summary>
    /// Stays at -1 until the first Update measures the distance to the wander target.
    /// </summary>
    public float dstToPathTarget = -1f;
    /// <summary>
    /// The desired velocity built up over physics steps, not the Rigidbody's own velocity.
    /// </summary>
    public Vector3 velocity {
        get; private set;
    } = Vector3.zero;

    /// <summary>
    /// Needs a Rigidbody and an AIStats on the AI's transform; steering behaviours come from its
    /// children.
    /// </summary>
    public AIMovementBase(IAI _thisAI) {
        thisAI = _thisAI;
        myRigidbody = thisAI.myTransform.GetComponent<Rigidbody>();
        myTransform = thisAI.myTransform;
        Stats = thisAI.myTransform.GetComponent<AIStats>();
        myVehicle = new AgentVehicle<AIMovementBase>();
        myVehicle.Initialize(this, thisAI.myTransform.GetComponentsInChildren<IMovement<AIMovementBase>>());
    }


    public Transform myTransform { get; }
    public AStarMovement aStar { get; set; }
    public AgentVehicle<AIMovementBase> myVehicle { get; protected set; }
    public Rigidbody myRigidbody { get; protected set; }
    public AIStats Stats { get; set; }
    public GroupManager Group {
        get; set;
    }

    public void SetWanderTarget(Transform target) {
        aStar._wanderTarget = target;
        wanderTarget = target;
    }

    public virtual void Update() {
        dstToPathTarget = Vector3.Distance(myTransform.position, wanderTarget.position);

        // Only horizontal speed counts, so falling alone does not play the moving animation.
        if(new Vector2(myRigidbody.velocity.x, myRigidbody.velocity.z).magnitude > 0.05f) {
            thisAI.MyAnim.EnableAnimation("Moving");
        } else {
            thisAI.MyAnim.DisableAnimation("Moving");
        }
    }

    /// <summary>
    /// Rotation is still applied while the body is kinematic, attacking or locked.
    /// </summary>
    public virtual void FixedUpdate(bool lockedMovement) {
        if(!myRigidbody.isKinematic && !attacking && !lockedMovement) {
            CalculateForce();
            ApplyForce();
        }
        if(!targetingObject) {
            ApplyRotation(myRigidbody.velocity);
        } else {
            ApplyRotation(targetPoint - myTransform.position);
        }
    }

    private void CalculateForce() {
        Vector3 returnedForce = myVehicle.GenerateSteeringForce();
        Vector3 acceleration = returnedForce / myRigidbody.mass;
        // Vertical acceleration is removed unless the AI is out of bounds.
        if(!thisAI.outOfBounds) {
            acceleration.y = 0;
        }
        //Make sure the acceleration is within the max
        Vector3 vt = Vector3.zero;
        // With the defaults, force 2 and mass 1 give 2 / 0.5 = 4, which is then clamped to
        // maxAcceleration 2 and added once per physics step.
        vt = acceleration / Stats.timeToReachTargetSpeed;

        if(vt.magnitude > Stats.maxAcceleration) {
            vt = vt.normalized;
            vt *= Stats.maxAcceleration;
        }

        //Accumulate Velocity
        velocity += vt;

        //Make sure that velocity is within the max speed
        Vector2 flatVelocity = new Vector2(velocity.x, velocity.z);
        // Only horizontal speed is capped; y is kept. For example, (6, 0, 8) has a flat speed of
        // 10, and with a cap of 5 it becomes (3, 0, 4).
        if(flatVelocity.magnitude > MaxSpeed()) {
            flatVelocity = flatVelocity.normalized;
            flatVelocity *= MaxSpeed();
            velocity = new Vector3(flatVelocity.x, velocity.y, flatVelocity.y);
        }
    }

    private void ApplyForce() {

        // VelocityChange ignores mass, so adding the difference brings the body's velocity to the
        // target velocity; zeroing y leaves gravity in control of vertical motion while in bounds.
        Vector3 newVelocity = velocity - myRigidbody.velocity;
        if(!thisAI.outOfBounds) {
            newVelocity.y = 0;
        }
        myRigidbody.AddForce(newVelocity, ForceMode.VelocityChange);

        //Debugging
        Debug.DrawRay(myTransform.position + myTransform.up, velocity, Color.green);
        Debug.DrawRay(myTransform.position + myTransform.up, myRigidbody.velocity, Color.black);
    }

    private void ApplyRotation(Vector3 wantedLookDir) {
        // A near-zero direction gives no usable facing, so the current rotation is kept.
        if(wantedLookDir.magnitude < 0.05f) {
            return;
        }

        wantedLookDir.Normalize();
        Debug.DrawRay(myTransform.position, wantedLookDir, Color.red);

        Quaternion newForward = Quaternion.LookRotation(wantedLookDir, Vector3.up);

        // Keeps only the components about the vertical axis, so the body does not pitch or roll.
        newForward.x = 0;
        newForward.z = 0;

        // The blend factor is per physics step; with rotationSpeed 2 and a 0.02 s step, each step
        // turns 4% of the way.
        Quaternion rotation = Quaternion.Slerp(myRigidbody.rotation, newForward, Stats.rotationSpeed * Time.fixedDeltaTime);
        myRigidbody.MoveRotation(rotation);
    }

    public void SetSteeringBehaviourWeight(string name, float weight) {
        myVehicle.SetSteeringBehaviourWeight(name, weight);
    }

    public void SetSteeringBehaviourWeight(string name, float weight, float chanceToCheck) {
        myVehicle.SetSteeringBehaviourWeight(name, weight, chanceToCheck);
    }

    /// <summary>
    /// Dashes at full speed toward the path target with one impulse; steering stays off until
    /// StopAttack.
    /// </summary>
    public void Attack(float speed) {
        //Zero the velocity so the AI is ready for the dash force
        velocity = Vector3.zero;
        velocity += (PathTarget().position - myTransform.position).normalized * speed;
        myRigidbody.AddForce((velocity - myRigidbody.velocity), ForceMode.VelocityChange);
        attacking = true;
    }

    public void StopAttack() {
        attacking = false;
    }

    public void GetNewPath() {
        aStar.GetNewPath();
    }

    public void DrawPath() {
        aStar.OnDrawGizmosSelected();
    }

    public void MoveWanderTargetToLocation(Vector3 pos, bool useGrid) {
        // Vector3.zero is treated as "no location" and ignored.
        if(pos == Vector3.zero) {
            return;
        }

        if(!useGrid) {
            PathTarget().position = pos;
            return;
        }



        // Snaps to the grid node, or to the closest walkable node if that one is blocked. If no
        // walkable node is found, the target moves to the AI's own position, so it stops there.
        // The target's y is set to 0.
        Node n = Grid.instance.NodeFromWorldPoint(pos);
        Node closestWalkable = null;

        if(n != null && !n.walkable) {
            closestWalkable = Grid.instance.GetClosestWalkableNode(n);

            if(closestWalkable != null) {
                n = closestWalkable;
            }
        }

        if(n != null && n.walkable) {
            PathTarget().position = new Vector3(n.PosX, 0, n.PosZ);
        } else {
            PathTarget().position = myTransform.position;
        }
    }

    /// <summary>
    /// Making the body kinematic stops physics from moving it until ResumeMovement is called.
    /// </summary>
    public void StopMovement() {
        myRigidbody.velocity = Vector3.zero;
        velocity = Vector3.zero;
        myRigidbody.isKinematic = true;
    }

    /// <summary>
    /// Returns whether movement was actually resumed, meaning false if the body was already
    /// non-kinematic.
    /// </summary>
    public bool ResumeMovement() {
        if(!myRigidbody.isKinematic) {
            return false;
        }
        myRigidbody.isKinematic = false;
        return true;
    }

    public void TargetObject(Vector3 pos) {
        targetPoint = pos;
        targetingObject = true;
    }

    public void StopTargeting() {
        targetPoint = Vector3.zero;
        targetingObject = false;
    }

    // The cap on the horizontal speed.
    protected virtual float MaxSpeed() {
        return Stats.currentSpeed;
    }

    public virtual bool AtWantedLocation() {
        // Uses the distance measured in the last Update, not the current position.
        return dstToPathTarget < Stats.maxDstToBeAtLocation;
    }

    public Transform PathTarget() {
        // Null when no AStarMovement has been assigned.
        return aStar?.WanderTarget;
    }

    public bool HasPath() {
        // A path counts only when it has more than one look point.
        return aStar.CurrentPath != null && aStar.CurrentPath.lookPoints.Length > 1;
    }

    public void ActivateSteeringBehaviour(string name, bool on) {
        myVehicle.ToggleSteeringBehaviour(name, on);
    }

    public virtual void OnAIDisable() {
        aStar.OnAIDisabled();
    }

    public void CantGetPath() {
        thisAI.CantGetPath();
    }

    public void SetMinArriveSpeed(float speed) {
        myVehicle.SetMinArriveSpeed(speed);
    }
}
