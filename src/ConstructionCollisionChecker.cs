/*
 * Tracks overlaps of a placement trigger and, while the handler is constructing, writes the result
 * to the ConstructionHandler's IsColliding flag every frame. Each setup turns on one collider and
 * turns off the other: a box copied from a building's collider, or a sphere sized to an
 * interaction point's radius. Setup also clears the count and parents the checker at the target's
 * origin. The object the handler is placing is never counted, and paths never collide.
 */
using UnityEngine;

public class ConstructionCollisionChecker : MonoBehaviour
{
    public ConstructionHandler constructionHandler;

    public BoxCollider collisionCol;
    public SphereCollider interactionPointColisionCol;
    public int intersectingColliders;


    private void Update()
    {
        if (!constructionHandler.IsConstructing)
        {
            return;
        }

        if (constructionHandler.CurrentBuilding.Category == Building.BCategory.Path)
        {
            constructionHandler.IsColliding = false;
            return;
        }

        if (intersectingColliders <= 0)
        {
            constructionHandler.IsColliding = false;
        }
        else
        {
            constructionHandler.IsColliding = true;
        }
    }


    void OnTriggerEnter(Collider other)
    {
        // For paths the count is set to zero on each enter and exit instead of being tracked,
        // which matches Update never reporting a collision for paths.
        if (constructionHandler.CurrentBuilding.Category == Building.BCategory.Path)
        {
            intersectingColliders = 0;
            return;
        }

        if (other.gameObject != constructionHandler.CurrentBuildingObj)
        {
            intersectingColliders++;
        }


    }

    void OnTriggerExit(Collider other)
    {
        if (constructionHandler.CurrentBuilding.Category == Building.BCategory.Path)
        {
            intersectingColliders = 0;
            return;
        }

        if (other.gameObject != constructionHandler.CurrentBuildingObj)
        {
            intersectingColliders--;
        }
    }

    public void SetUpCollisionChecker(SphereCollider interactionCol, AIInteractionPoint point)
    {
        intersectingColliders = 0;
        collisionCol.enabled = false;
        transform.parent = point.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        // Only the radius is copied, so the sphere is centred on the interaction point's origin.
        interactionPointColisionCol.radius = interactionCol.radius;
        interactionPointColisionCol.center = Vector3.zero;
        interactionPointColisionCol.enabled = true;
    }

    public void SetUpCollisionChecker(BoxCollider buildingCollider)
    {
        interactionPointColisionCol.enabled = false;

        intersectingColliders = 0;
        transform.parent = buildingCollider.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        // The box is a child of the building collider's transform and takes on its scale, so
        // copying the local size and center makes it cover the same volume.
        collisionCol.size = buildingCollider.size;
        collisionCol.center = buildingCollider.center;
        collisionCol.enabled = true;
    }

    public void ResetCollisionChecker()
    {
        intersectingColliders = 0;
        transform.parent = constructionHandler.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        collisionCol.size = Vector3.one;
        collisionCol.center = Vector3.one;
        collisionCol.enabled = false;
        interactionPointColisionCol.enabled = false;
    }
}
