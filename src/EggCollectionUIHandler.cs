/*
 * Keeps a fixed pool of CoopEggsButton instances that follow buildings. EnableEggButton hands the
 * first free button to a building and returns its index, and the caller later passes that index to
 * DisableEggButton. Update moves every enabled button each frame. The pool is built from the
 * inspector through CreateAlertPopups.
 */
using UnityEngine;
using Sirenix.OdinInspector;

// This class handles all of the on screen UI Buttons that allow the user to collect eggs from top-down. 

public class EggCollectionUIHandler : MonoBehaviour {
    public RectTransform CanvasRect;
    public Camera MainCamera;
    public GameObject EggAlertPopupPrefab;
    public CoopEggsButton[] EggAlertPopups;
    public static EggCollectionUIHandler instance;

    void Start() {
        // Only the first handler becomes the static instance, and later ones leave it in place.
        if (instance) return;
        else instance = this;
    }

    void Update() {
        for (int i = 0; i < EggAlertPopups.Length; i++) {
            if (!EggAlertPopups[i].Enabled) continue;

            EggAlertPopups[i].FollowObject();
        }
    }

    public int EnableEggButton(BuildingInScene toBuilding) {
        for (int i = 0; i < EggAlertPopups.Length; i++) {
            if (!EggAlertPopups[i].Enabled) {
                EggAlertPopups[i].StartFollow(toBuilding);
                return i;
            }
        }

        // -1 means every slot is in use; DisableEggButton indexes the array directly, so it must
        // only get an index returned here.
        return -1;
    }

    public void DisableEggButton(int EggButton) {
        EggAlertPopups[EggButton].StopFollow();
    }

    [Button]
    public void CreateAlertPopups() {
        // Replaces the array with 30 new buttons parented to this object, and gives each one the
        // shared canvas and camera so it can project positions.
        EggAlertPopups = new CoopEggsButton[30];
        for (int i = 0; i < EggAlertPopups.Length; i++) {
            EggAlertPopups[i] = Instantiate(EggAlertPopupPrefab, transform).GetComponent<CoopEggsButton>();
            EggAlertPopups[i].CanvasRect = CanvasRect;
            EggAlertPopups[i].MainCamera = MainCamera;
        }
    }
}
