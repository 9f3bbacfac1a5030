/*
 * Counts overlaps between a placement trigger and other colliders to decide whether the building
 * being constructed can be placed. Setup clears the count and parents the checker at the
 * collider's transform, and SetBuilding names the object that trigger events should ignore. While
 * the handler is constructing, Update turns the count into canPlace, and paths can always be
 * placed. ResetCollisionChecker moves the checker back under the handler and disables the trigger.
 */
using UnityEngine;

public class ConstructionCollisionBase<T> : MonoBehaviour where T : Collider
{
    public ConstructionHandler constructionHandler;
    public int intersectingColliders;
    public T triggerCollider;
    public bool canPlace = false;

    public GameObject currentBuilding; 
    protected GameObject prev; 

    public virtual void SetUpCollisionChecker(T collider)
    { 
        intersectingColliders = 0;    
        SetPos(collider.transform);
    }

    public virtual bool SetUpCollisionChecker(T collider, IInteractionHelper helper)
    {
        return true;
    }

    public void SetPos(Transform parent, bool overrideIt = false)
    {
        // Re-parenting is skipped when the checker is already attached, unless overrideIt forces
        // its local position and rotation to be zeroed again.
        if (transform.parent == parent && !overrideIt) return;

        transform.parent = parent;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity; 
    }

    public void SetBuilding(GameObject building)
    {
        prev = currentBuilding;
        currentBuilding = building;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // The building being placed and other checkers are not counted, so they never block
        // placement; the exit handler uses the same filter so the count stays balanced.
        if (other.gameObject != currentBuilding && !other.CompareTag("CollisionChecker"))
        {
            intersectingColliders++;
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        if (other.gameObject != currentBuilding && !other.CompareTag("CollisionChecker"))
        {
            intersectingColliders--;
        }
    }

    protected virtual void Update()
    {
        if (!constructionHandler.IsConstructing)
        {
            return;
        }

        if (constructionHandler.CurrentBuilding.Category == Building.BCategory.Path)
        {
            canPlace = true;
            return;
        }


        if (intersectingColliders <= 0)
        {
            canPlace = true;
        }
        else
        {
            canPlace = false;
        }
    }

    public virtual void ResetCollisionChecker()
    {
        intersectingColliders = 0;
        transform.parent = constructionHandler.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        triggerCollider.enabled = false;
        currentBuilding = null;
    }

}
