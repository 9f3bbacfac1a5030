/*
 * Runs one fox raid. The fox walks to the gate's first interaction point, then targets a random
 * chicken and chases it along an A* path, attacking on a cooldown once in range. Each Update first
 * advances Movement. It then runs the leaving branch, starts leaving if no chickens are active, or
 * handles arrival and refreshes the path every frame. When its target chicken is taken, the fox
 * rolls to leave, with better odds after each stay. Leaving sends it to the gate point and then to
 * its parent transform, where it deactivates and reports to FoxAttack.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[RequireComponent(typeof(ChickenAnimatorController), typeof(AStarMovement))]
public class FoxScript : MonoBehaviour, IAI {

    public Rigidbody myRigi;

    public IInteractionHelper gateGelper;
    bool isMoving;
    public AIInteractionPoint point;
    public bool atLocation;
    float dst;
    public Transform currentTarget;
    public Transform startPoint;
    AStarMovement astar;
    public bool inFarm;
    public float distance;
    public float normalizedSpeed;
    float lastUpdate;
    public GameObject trigger;
    float lastAttack;
    public Collider myCol;
    public float speed = 2;
    bool leavingFarm;
    private float timeActive;
    public float attackDst = 1.5f;
    float pathUpdateTime = 0.3f;
    bool triggerActive = false;
    public float attackDashSpeed = 10;
    float timeBetweenAttacks = 2;
    /// <summary>
    /// Percent chance that a taken target makes the fox leave. BeginMoveToGate resets it to 20, and
    /// each failed roll adds 20.
    /// </summary>
    float chanceToStop = 20;

    public AIMovementBase Movement { get; protected set; }

    public Transform myTransform { get; private set; }

    public ChickenAnimatorController MyAnim { get; private set; }

    public bool outOfBounds { get; set; }

    void Awake() {
		astar = GetComponentInChildren<AStarMovement> ();
		myTransform = transform;
		MyAnim = GetComponent<ChickenAnimatorController>();
        Movement = new FoxMovement(this);
    }

    public void BeginMoveToGate() {
        gateGelper = GameController.instance.GateHelper;
        point = gateGelper.Points[0];
        currentTarget = point.transform;
		// The approach to the gate runs without A*; A* is switched on after the gate is reached.
		Movement.usingAStar = false;
		Movement.MoveWanderTargetToLocation (currentTarget.position, false);
		Movement.Stats.slowDownDistance = -1;
        chanceToStop = 20;
    }

    public void StopMovement() {
        Movement.StopMovement();
        trigger.SetActive(false);
    }

    public void SetTarget(Transform target) {
        currentTarget = target;
        isMoving = true;
    }

    public void ActivateTrigger() {
		Movement.ResumeMovement ();
        trigger.SetActive(true);
        triggerActive = true;
        timeActive = TimeOfDay.TotalTimeInSeconds;
    
    }

    public void DeActivateTrigger() {
        Movement.ResumeMovement();
        trigger.SetActive(false);
        triggerActive = false;
        Movement.ActivateSteeringBehaviour("FoxAttack", false);
        Movement.StopAttack();
    }

    void OnCollisionEnter(Collision collision) {
        if (collision.transform.CompareTag("GateCollider")) {
            // Once touched, a gate collider stops blocking this fox for good, so the fox can pass
            // through.
            Physics.IgnoreCollision(myCol, collision.collider, true);    
        }
    }

	// Update is called once per frame
	void Update () {

		Movement.Update(); //Update Movement

		distance = Movement.dstToPathTarget;

        if (leavingFarm) {
            inFarm = false;
            if (currentTarget != null) {
				Movement.MoveWanderTargetToLocation (currentTarget.position, false);
				Movement.GetNewPath ();
            }
			Movement.ResumeMovement();

            // After the gate point is reached, the target switches to the parent transform, and
            // later frames steer toward it.
            if (Movement.AtWantedLocation())
            {
                currentTarget = transform.parent;
                Movement.Stats.slowDownDistance = -1;
                // No path is asked for outside the farm, so the one that led to the gate goes.
                astar.RemovePath();
            }

            // Within 1 unit of its parent, the fox deactivates itself and hands itself back to
            // FoxAttack.
            if (Vector3.Distance(transform.parent.position, transform.position) < 1) {
                gameObject.SetActive(false);
                FoxAttack.instance.DisableFox(this);
            }
            return;
        }
        

        // With no chickens active on the farm there is nothing to hunt, so the fox leaves.
        if (AIManager.activeOnFarm.Count <= 0) {
            ExitFarm();
            return;
        }

        if (Movement.AtWantedLocation()) {
            if (inFarm) {
                if (leavingFarm) {
                    currentTarget = startPoint;
					Movement.MoveWanderTargetToLocation (currentTarget.position, false);
					Movement.usingAStar = false;
					Movement.Stats.slowDownDistance = -1;
                    inFarm = false;
                }
              
                if (currentTarget != null)
                {

                    // Each attack dashes at attackDashSpeed. CanAttack allows one every 2 seconds,
                    // or immediately if the fox has not attacked yet.
                    if (CanAttack())
                    {
                        MyAnim.SetTrigger("Attack");
                        lastAttack = TimeOfDay.TotalTimeInSeconds;
                        Movement.Attack(attackDashSpeed);
                    }
                }
            }
			else {
				// Outside the farm, arriving means the gate was reached. The fox picks a chicken,
				// switches to A*, slows from 3.5 units away, counts arrival at attackDst and moves
				// to layer 10.
				currentTarget = AIManager.GetRandomChicken ();
				Movement.MoveWanderTargetToLocation (currentTarget.position, false);
				Movement.usingAStar = true;
				Movement.Stats.slowDownDistance = 3.5f;
				gameObject.layer = 10;
				Movement.Stats.maxDstToBeAtLocation = attackDst;
				inFarm = true;
			}
        }

        if (inFarm) {
            if (triggerActive) {

                // The FoxAttack steering behaviour stays on for 0.15 s after an attack, then is
                // switched off.
                if (TimeOfDay.TotalTimeInSeconds - lastAttack > 0.15f) {
					Movement.ActivateSteeringBehaviour ("FoxAttack", false);
                }
            }
            if (!currentTarget)
            {
                GetNewTarget();
            }

			// The path target follows the chicken every frame, and a new A* path is requested each
			// time.
			Movement.PathTarget().position = currentTarget.position;
			astar.GetNewPath ();
       }
       
    }

    public void GetNewTarget() {
        Transform newtarget = AIManager.GetRandomChicken();

        // Rerolls while the chosen chicken is inactive and active chickens remain.
        while (!newtarget.gameObject.activeInHierarchy && AIManager.activeOnFarm.Count > 0) {
            newtarget = AIManager.GetRandomChicken();
        }
        currentTarget = newtarget;
    }
    

    public void TargetTaken (Transform target) {
        if (target == currentTarget) {
            currentTarget = null;
        }
        // Each taken target either ends the raid or raises the leave chance by 20. Starting from
        // 20, the chance runs 20, 40, 60, 80, 100, so the fifth roll always leaves.
        if (DiceRoll())
        {
            ExitFarm();
        }
        else {
            chanceToStop += 20;
        }
    }

    bool DiceRoll() {
        // Range returns 0..99, so a chance of 20 passes on 80..99, 20 of 100 rolls.
        return UnityEngine.Random.Range(0, 100) >= (100 - chanceToStop);
    }

    void FixedUpdate() {
		Movement.FixedUpdate (false);
    }

    void OnDrawGizmosSelected() {
		Movement.DrawPath ();
    }

    public void ExitFarm() {
        leavingFarm = true;
        currentTarget = point.transform;
    }

    public bool CanAttack() {
        // A lastAttack of 0 means the fox has not attacked yet.
        return TimeOfDay.TotalTimeInSeconds - lastAttack > timeBetweenAttacks || lastAttack == 0;
    }

    public void CantGetPath()
    {
        GetNewTarget();
    }

    public bool DiceRoll(float chance)
    {
        // This overload returns true whatever chance is passed.
        return true;
    }
}
