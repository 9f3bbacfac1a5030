/*
 * Manages farm expansion through levels 0 to 3. UpgradeBounds charges the next level's cost,
 * raises the level and calls UpdateFarmBounds. That method picks the level's bounds, camera zoom
 * and target walls. On load it snaps the walls and loads the border scene if needed. On an upgrade
 * it swaps border scenes and starts an animation that Update runs until it raises OnFarmLevel.
 * Colliders and the grid change immediately in both cases, and UpdateCurrentFarmLevelCost then
 * prices the next upgrade.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FarmBoundsHandler : MonoBehaviour {
    /// <summary>
    /// Receives the farm level that has just finished expanding.
    /// </summary>
    public delegate void OnFarmLevelDelegate(int level);

    public GameController gameController;
    public MissionsHandler missionsHandler;
    public int CurrentFarmLevel;
    public Bounds CurrentFarmBounds;
    public Bounds Level0Bounds, Level1Bounds, Level2Bounds, Level3Bounds;
    public LevelWalls CurrentWalls;
    public LevelWalls Level0Walls, Level1Walls, Level2Walls, Level3Walls;
    /// <summary>
    /// These are the end points of the current wall animation, which Update blends CurrentWalls
    /// between.
    /// </summary>
    public LevelWalls FromWalls, ToWalls;
    public string[] BorderSceneNames;
    public string CurrentBorderScene;
    public string FromBorderScene;

    /// <summary>
    /// CurrentLevelCost holds the price of the next upgrade, not of the level already reached.
    /// </summary>
    public int CurrentLevelCost;
    public int Level1Cost, Level2Cost, Level3Cost;
    public float ExpansionSpeed = 1;
    float ExpansionTime;
    public bool Expanding;
    public bool ShowBounds;

    public static FarmBoundsHandler instance = null;

    public event OnFarmLevelDelegate OnFarmLevel;

    // Use this for initialization
    private void Start() {
        // disable DontDestroyOnLoad because we want to dynamically load/unload the "scene" for borders - and dynamically load/unload our other scenes
        Debug.Log("Setting Farmbounds Instance");
        // Only the first handler becomes the static instance.
        if (instance == null) instance = this;
    }

    // Update is called once per frame
    public void Update() {
        if (Expanding) {
            // ExpansionTime rises from 0 to 1, so an ExpansionSpeed of 1 takes about one second
            // and 2 about half a second.
            if (ExpansionTime < 1) ExpansionTime += Time.deltaTime * ExpansionSpeed;
            else {
                Expanding = false;
                // The event fires once; the loop below still runs this frame, and Lerp clamps t to
                // 1, so the walls land exactly on their targets.
                OnFarmLevel?.Invoke(CurrentFarmLevel);
            }

            for (var i = 0; i < CurrentWalls.WallTransforms.Length; i++) {
                // FromWalls was copied from CurrentWalls, and the struct copy shares the same
                // arrays, so each frame blends from the value written the frame before instead of
                // from a fixed start.
                CurrentWalls.WallTransforms[i].localScale = Vector3.Lerp(FromWalls.WallTransforms[i].localScale,
                    ToWalls.WallTransforms[i].localScale, ExpansionTime);
                CurrentWalls.WallTransforms[i].localPosition = Vector3.Lerp(FromWalls.WallTransforms[i].localPosition,
                    ToWalls.WallTransforms[i].localPosition, ExpansionTime);
            }
        }
    }

    public void UpgradeBounds() {
        // Level 3 is the cap, so further upgrades do nothing.
        if (CurrentFarmLevel + 1 > 3) //make sure this is the max level or not
            return;

        // Cash is deducted only when it covers the cost; otherwise nothing changes.
        if (gameController.CurrentCash >= CurrentLevelCost)
            gameController.RemoveCash(CurrentLevelCost);
        else
            return;

        // The level rises before UpdateFarmBounds picks the new targets and before the cost is
        // recalculated for the following level.
        CurrentFarmLevel++;

        UpdateFarmBounds(false);
        UpdateCurrentFarmLevelCost();

        // The label shows the next upgrade's price, which is 0 at level 3.
        gameController.uiHandler.BoundsCostUI.text = GameController.FormatNumber(CurrentLevelCost);
        gameController.uiHandler.ForceFarmInfoToState(false);
        gameController.FarmBoundsUpdate();
        missionsHandler.UnlockTier(CurrentFarmLevel);

        //achievements
        SteamAchievementHelper.Instance.SetStat("FARM_LEVEL",CurrentFarmLevel);
    }

    public void UpdateFarmBounds(bool FromLoad) {
        // This struct copy shares its arrays with CurrentWalls, so FromWalls points at the same
        // transforms.
        FromWalls = CurrentWalls;

        // Level 0 leaves the camera zoom as it is, and a level outside 0 to 3 leaves the bounds
        // and targets unchanged.
        switch (CurrentFarmLevel) {
            case 0:
                CurrentFarmBounds = Level0Bounds;
                ToWalls = Level0Walls;
                break;
            case 1:
                CurrentFarmBounds = Level1Bounds;
                gameController.ZoomLockCamera(8.3f);
                ToWalls = Level1Walls;
                break;
            case 2:
                CurrentFarmBounds = Level2Bounds;
                gameController.ZoomLockCamera(12f);
                ToWalls = Level2Walls;
                break;
            case 3:
                CurrentFarmBounds = Level3Bounds;
                gameController.ZoomLockCamera(17f);
                ToWalls = Level3Walls;
                break;
        }


        // Loading from a save snaps the walls at once and loads the border scene additively only
        // if it is not already loaded.
        if (FromLoad) {
            for (var i = 0; i < CurrentWalls.WallTransforms.Length; i++) {
                CurrentWalls.WallTransforms[i].localScale = ToWalls.WallTransforms[i].localScale;
                CurrentWalls.WallTransforms[i].localPosition = ToWalls.WallTransforms[i].localPosition;
            }

            CurrentBorderScene = BorderSceneNames[CurrentFarmLevel];
            if (!SceneManager.GetSceneByName(CurrentBorderScene).isLoaded) {
                SceneManager.LoadScene(CurrentBorderScene, LoadSceneMode.Additive);
            }
        }
        else {
            // An upgrade unloads the previous border scene asynchronously, loads the new one
            // additively, and restarts the animation from 0.
            FromBorderScene = CurrentBorderScene;
            SceneManager.UnloadSceneAsync(FromBorderScene);

            CurrentBorderScene = BorderSceneNames[CurrentFarmLevel];
            SceneManager.LoadScene(CurrentBorderScene, LoadSceneMode.Additive);
            ExpansionTime = 0;
            Expanding = true;
        }

        // Colliders snap to the target in both paths, so the walkable area changes before the
        // visible walls finish growing; each level's arrays are indexed by CurrentWalls' lengths
        // and must match them.
        for (var i = 0; i < CurrentWalls.ColliderTransforms.Length; i++) {
            CurrentWalls.ColliderTransforms[i].localScale = ToWalls.ColliderTransforms[i].localScale;
            CurrentWalls.ColliderTransforms[i].localPosition = ToWalls.ColliderTransforms[i].localPosition;
        }

        // The grid takes the half-size extents of the new bounds and the level plus one.
        Grid.instance.UpdateGridSize(CurrentFarmBounds.extents, CurrentFarmLevel + 1);
        Grid.instance.UpdateGrid();
    }

    public void UpdateCurrentFarmLevelCost() {
        switch (CurrentFarmLevel) {
            case 0:
                CurrentLevelCost = Level1Cost;
                break;
            case 1:
                CurrentLevelCost = Level2Cost;
                break;
            case 2:
                CurrentLevelCost = Level3Cost;
                break;
            case 3:
                // The last level has nothing left to buy; the default case treats any other value
                // like level 0.
                CurrentLevelCost = 0;
                break;
            default:
                CurrentLevelCost = Level1Cost;
                break;
        }
    }

    public void SetFarmLevelFirstLoad() {
        // A new game starts at level 0 and loads that level's border scene additively without
        // checking whether it is already loaded.
        CurrentFarmLevel = 0;
        CurrentBorderScene = BorderSceneNames[CurrentFarmLevel];
        SceneManager.LoadScene(CurrentBorderScene, LoadSceneMode.Additive);
        Debug.Log("Opening Scene from first load");
    }

    void ShowBoundsGizmo(Bounds toShow, Color gizmoColor) {
        // Each corner is the centre plus or minus the extents on every axis, and the twelve lines
        // below join them into the box's edges.
        Vector3 v3FrontTopLeft = new Vector3(toShow.center.x - toShow.extents.x, toShow.center.y + toShow.extents.y,
            toShow.center.z - toShow.extents.z); // Front top left corner
        Vector3 v3FrontTopRight = new Vector3(toShow.center.x + toShow.extents.x, toShow.center.y + toShow.extents.y,
            toShow.center.z - toShow.extents.z); // Front top right corner
        Vector3 v3FrontBottomLeft = new Vector3(toShow.center.x - toShow.extents.x, toShow.center.y - toShow.extents.y,
            toShow.center.z - toShow.extents.z); // Front bottom left corner
        Vector3 v3FrontBottomRight = new Vector3(toShow.center.x + toShow.extents.x, toShow.center.y - toShow.extents.y,
            toShow.center.z - toShow.extents.z); // Front bottom right corner
        Vector3 v3BackTopLeft = new Vector3(toShow.center.x - toShow.extents.x, toShow.center.y + toShow.extents.y,
            toShow.center.z + toShow.extents.z); // Back top left corner
        Vector3 v3BackTopRight = new Vector3(toShow.center.x + toShow.extents.x, toShow.center.y + toShow.extents.y,
            toShow.center.z + toShow.extents.z); // Back top right corner
        Vector3 v3BackBottomLeft = new Vector3(toShow.center.x - toShow.extents.x, toShow.center.y - toShow.extents.y,
            toShow.center.z + toShow.extents.z); // Back bottom left corner
        Vector3 v3BackBottomRight = new Vector3(toShow.center.x + toShow.extents.x, toShow.center.y - toShow.extents.y,
            toShow.center.z + toShow.extents.z); // Back bottom right corner

        Gizmos.color = gizmoColor;
        Gizmos.DrawLine(v3FrontTopLeft, v3FrontTopRight);
        Gizmos.DrawLine(v3FrontTopLeft, v3FrontBottomLeft);
        Gizmos.DrawLine(v3FrontTopRight, v3FrontBottomRight);
        Gizmos.DrawLine(v3FrontBottomLeft, v3FrontBottomRight);

        Gizmos.DrawLine(v3BackTopLeft, v3BackTopRight);
        Gizmos.DrawLine(v3BackTopLeft, v3BackBottomLeft);
        Gizmos.DrawLine(v3BackTopRight, v3BackBottomRight);
        Gizmos.DrawLine(v3BackBottomLeft, v3BackBottomRight);

        Gizmos.DrawLine(v3FrontTopLeft, v3BackTopLeft);
        Gizmos.DrawLine(v3FrontTopRight, v3BackTopRight);
        Gizmos.DrawLine(v3FrontBottomLeft, v3BackBottomLeft);
        Gizmos.DrawLine(v3FrontBottomRight, v3BackBottomRight);
    }

    [Serializable]
    public struct LevelWalls {
        public Transform[] WallTransforms;
        public Transform[] ColliderTransforms;
    }
}
