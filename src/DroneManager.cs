/*
 * Keeps the shared list of drones and the farm's draining buildings for DroneScript to scan. The
 * building list is sorted by used amount. It is rebuilt when a Production building is constructed
 * or when the list is empty, re-sorted after each refill, and trimmed when a building is deleted.
 * CanRefilObject stops two drones from claiming the same building.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
public class DroneManager : MonoBehaviour {

    public static DroneManager instance;
    /// <summary>
    /// Static, so drones can register from their own Start; each DroneScript removes itself in
    /// OnDestroy.
    /// </summary>
    public static List<DroneScript> drones = new List<DroneScript>();
    public List<Building> farmBuildings;

    void Awake() {
        instance = this;
        
    }

    private void Start()
    {
        ConstructionHandler.instance.OnConstruct += OnConstruct;
        // Both handlers are removed in OnDisable, which OnApplicationQuit also calls.
        ConstructionHandler.instance.BuildingDeleted += OnDelete;
    }

    void OnDelete(BuildingInScene building) {
        if (farmBuildings.Contains(building.thisBuilding)) {
            farmBuildings.Remove(building.thisBuilding);
        }
    }

    private void OnDisable()
    {
        ConstructionHandler.instance.BuildingDeleted -= OnDelete;
        ConstructionHandler.instance.OnConstruct -= OnConstruct;
    }
    private void OnApplicationQuit()
    {
        OnDisable();
    }
    private void OnConstruct(int BuildingID)
    {
        if (GameController.instance.BaseBuildings[BuildingID].Category == BuildingCategory.Production) {
            UpdateBuildings();
        }
    }

    public void DroneCompleteRefil() {
        SortList();
    }

    public static void RegisterDrone(DroneScript drone) {
        if (!drones.Contains(drone)) {
            drones.Add(drone);
        }
    }

    public static bool CanRefilObject(BuildingInScene building) {
        for (int i = 0; i < drones.Count; i++) {
            // A building counts as free only if no registered drone targets it. A drone on its way
            // home targets its own station, so that station also counts as claimed.
            if (drones[i].currentTarget == building) {
                return false;
            }
        }
        return true;
    }

    public void UpdateBuildings() {
        farmBuildings = GameController.instance.GrabAllDrainingBuildings();
        SortList();
    }
    void Update () {
        // While the list is empty, a fresh query runs every frame until some draining building
        // appears.
        if (farmBuildings == null || farmBuildings.Count <= 0) {
            UpdateBuildings();
        }
	}

    void SortList() {
        // Sorted ascending by UsedAmount, so each drone's scan meets the least-used buildings
        // first.
        if (farmBuildings.Count > 0)
            farmBuildings.Sort((a, b) => a.DrainingClass().UsedAmount.CompareTo( b.DrainingClass().UsedAmount));
    }

    static System.Comparison<Building> bo;
}
