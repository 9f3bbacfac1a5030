/*
 * Drives a Unity pest that follows a target object through PestMovement, picking a new random
 * walkable point around the current farm bounds centre each time it arrives. Bats at night and
 * ghosts by day are made to flee. Hits either lower a ghost's health or make the pest flee, with
 * A* switched off. The pest destroys itself and its wander target once its death animation is far
 * enough along or it has fled over 50 units from the farm centre.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pest : MonoBehaviour, IAI
{

    AIMovementBase movement;
    public Transform myTransform { get; private set; }
    public AIMovementBase Movement { get; private set; }
    public ChickenAnimatorController MyAnim { get; private set; }
    public bool outOfBounds { get; set; }

    GameObject tempTarget;

    bool leaving;

    public void CantGetPath()
    {

    }

    private void Awake()
    {
        myTransform = transform;
    }

    // Start is called before the first frame update
    void Start()
    {
        movement = new PestMovement(this);
        myName = name;
        MyAnim = GetComponent<ChickenAnimatorController>();
    }

    public void SetTarget(GameObject target)
    {
        tempTarget = target;
    }

    // Update is called once per frame
    void Update()
    {
        // Since && binds tighter than ||, this reads as (bat and night) or (ghost and day); it
        // fires every frame, but OnHit returns early once leaving is set.
        if (myName.Contains("Bat") && GlobalEventManager.instance.isNight || myName.Contains("Ghost") && !GlobalEventManager.instance.isNight)
        {
            OnHit(false);
        }
        // SetTarget must have been called before the first Update, because tempTarget is read here
        // without a null check.
        if (movement.aStar?.WanderTarget != tempTarget.transform)
        {
            movement.SetWanderTarget(tempTarget.transform);
        }

        movement.Update();

        dst = movement.dstToPathTarget;

        if (health <= 0)
        {
            // Get the current state
            AnimatorStateInfo stateInfo = MyAnim.myAnimator.GetCurrentAnimatorStateInfo(0);

            // Removal waits until the death-tagged state has played past 70% of its length, so the
            // animation is mostly visible.
            if (stateInfo.tagHash == Animator.StringToHash("Death") && stateInfo.normalizedTime > 0.7f)
            {
                PestEvent.instance.pestsInScene.Remove(gameObject);
                Destroy(movement.aStar._wanderTarget.gameObject);
                Destroy(gameObject);
            }
        }

        if (leaving)
        {
            if (Vector3.Distance(myTransform.position, FarmBoundsHandler.instance.CurrentFarmBounds.center) > 50)
            {
                PestEvent.instance.pestsInScene.Remove(gameObject);
                Destroy(movement.aStar._wanderTarget.gameObject);
                Destroy(gameObject);
            }
        }

        if (movement.AtWantedLocation())
        {
            // The sample radius is half the bounds diagonal: a size of (30, 0, 40) has magnitude
            // 50, giving a 25-unit sphere around the centre.
            Node n = Grid.instance.NodeFromWorldPoint(FarmBoundsHandler.instance.CurrentFarmBounds.center + Random.insideUnitSphere * (FarmBoundsHandler.instance.CurrentFarmBounds.size.magnitude / 2f));
            if (!n.walkable)
            {
                n = Grid.instance.GetClosestWalkableNode(n);
            }
            // The height is set to 0 and only the node's X and Z are kept.
            tempTarget.transform.position = new Vector3(n.PosX, 0, n.PosZ);
            movement.GetNewPath();
        }
    }

    private void FixedUpdate()
    {
        movement.FixedUpdate(false);
    }

    private void OnDrawGizmosSelected()
    {
        movement.DrawPath();
    }

    public bool DiceRoll(float chance)
    {
        return true;
    }

    public float dst;

    string myName;

    int health = 3;

    /// <summary>
    /// A hit with damage false only makes the pest flee. A ghost hit costs one health and never
    /// causes fleeing. The third ghost hit plays the death animation, and later hits are ignored.
    /// </summary>
    public void OnHit(bool damage)
    {
        // Dead pests ignore all further hits.
        if (health <= 0)
        {
            return;
        }
        if (damage)
        {
            MyAnim.SetTrigger("OnDamage");
            if (name.Contains("Ghost"))
            {
                health -= 1;

                if (health <= 0)
                {
                    GameController.instance.GhostDestroyed();
                    MyAnim.SetTrigger("OnDeath");
                    PestEvent.instance.pestsInScene.Remove(gameObject);
                }
                return;
            }

            // A damaging hit on a non-ghost is counted only before it starts fleeing.
            if (!leaving)
            {
                GameController.instance.GhostDestroyed();
            }
        }

        if (leaving)
        {
            return;
        }

        leaving = true;

        PestEvent.instance.pestsInScene.Remove(gameObject);

        // Sends the wander target 1000 units from the farm centre in a random direction.
        movement.MoveWanderTargetToLocation(FarmBoundsHandler.instance.CurrentFarmBounds.center + Random.onUnitSphere * 1000, false);

        // disable astar
        movement.usingAStar = false;

        movement.aStar.isActive = false;

        movement.Stats.slowDownDistance = -1;
        movement.Stats.currentSpeed = 10f;
        movement.Stats.maxForce = 10;

    }
}
