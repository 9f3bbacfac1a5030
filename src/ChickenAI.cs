/*
 * Drives one chicken's behaviour. A state machine built from shared singleton states decides what
 * the chicken does, and a ChickenMovement object steers its rigidbody along A* paths. This
 * component connects the two to animations, emotes, buildings, groups, chess and races. Awake
 * wires up components and registers states. Start picks the start state, builds the machine and
 * subscribes to construction and hatch events, which OnDisable drops and BeginExitCoop adds again.
 * Update runs the machine, then the stuck, flight, timeout, bounds and stumble checks, while
 * FixedUpdate applies movement; both do nothing while aiActive is false. Actions are chosen by
 * dice rolls on a per-chicken System.Random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChickenAI : MonoBehaviour, IAI {
    /// <summary>
    /// Copied from ThisChicken in Start. Its favType drives the favourite-building emote and the
    /// +15 action chance bonus.
    /// </summary>
    public ChickenBio myBio;

    /// <summary>
    /// Created by InitializeFSM. ForceState, ChangeState(IState) and OnTriggerExit return early
    /// while it is null.
    /// </summary>
    private StateMachiene _myStateMachiene;

    /// <summary>
    /// Per-chicken action table. GetNextAction rolls each entry, and AssignExtraChance, BeginNight
    /// and BeginExitCoop rewrite chances in it in place.
    /// </summary>
    private Actions myActions;

    private ChickenEmoteHandler talkHandler;

    public ChickenEventManager eventManager;

    /// <summary>
    /// Building the current action heads for, set by BeginAction or SetTeamBuilding; deleting it
    /// sends the chicken back to Wander.
    /// </summary>
    public BuildingInScene toGoTo;

    public AIInteractionPoint currentPoint;

    /// <summary>
    /// Zero means no action was ever performed, which CanPerformAction treats as free to act; after
    /// a chosen action it blocks new ones for _minTimeToWait seconds.
    /// </summary>
    private float _timeOfLastPerform = 0;
    private float _minTimeToWait = 10f;

    /// <summary>
    /// Set once per arrival by ReachActionTarget; WaitedLongEnough measures _timeToWait from it.
    /// </summary>
    public float _timeReachTarget;

    public float _timeToWait = 5f;
    /// <summary>
    /// Seconds a state may run before Update forces Wander, applied only while changeState is true.
    /// </summary>
    public float maxTimeInState = 40;

    /// <summary>
    /// Latch shared by ReachActionTarget and WaitedLongEnough. BeginAction, ResetTimer and
    /// ContinueAction clear it, so the next arrival restarts the wait.
    /// </summary>
    private bool timeSet;

    private float timeStartState;

    public float lastStateChangeTime;

    /// <summary>
    /// Seconds of being stuck, counted from BeginCheckFlyTo, before BeginFly reports true.
    /// </summary>
    private float timeTillFlyToPos = 10f;

    private float timeStartChecking;

    /// <summary>
    /// Seeded from a Unity draw of 0 to 99, so chickens share at most 100 distinct sequences; both
    /// DiceRoll overloads use it.
    /// </summary>
    private System.Random _rnd;

    /// <summary>
    /// Name lookup for ChangeState(string); holds the shared state singletons, and subclasses may
    /// extend it through AddStates.
    /// </summary>
    protected List<IState> states = new List<IState>();

    /// <summary>
    /// NameID copied from the machine each Update, so it lags a state change until the next Update;
    /// many checks compare or substring-match it.
    /// </summary>
    public string currentState = string.Empty;

    /// <summary>
    /// GetNextAction refuses to pick the same randomly chosen action twice in a row by comparing
    /// against this.
    /// </summary>
    private ChickenAction lastAction;

    /// <summary>
    /// Radius in world units for both the building-placed and the hatch emotes.
    /// </summary>
    public float maxDstForBuildingPlaceEmote = 8f;

    public string Name { get; } = string.Empty;

    public ChickenAnimatorController MyAnim { get; private set; }

    public Chicken ThisChicken { get; set; }

    public Transform myTransform { get; private set; }

    public ChickenMovement Movement { get; private set; }

    private float lastPeck;

    public ChickenAI buddyChicken;

    /// <summary>
    /// Forwards to the movement object's group, so it only works once Awake has built Movement.
    /// </summary>
    public GroupManager MyGroup { get => Movement.Group; set => Movement.Group = value; }

    public bool isPerching;

    public bool isFlying;

    public int currentInteractionObjectIndex = 0;

    /// <summary>
    /// Opt-in for the maxTimeInState timeout in Update; false unless set elsewhere.
    /// </summary>
    public bool changeState = false;

    /// <summary>
    /// Counted up by ChangeTalk and reset by ToggleTalkAnimation; past 10 the chicken is sent to
    /// Wander.
    /// </summary>
    public int talkCount;

    public AIInteractionPoint CurrentInteractionPoint { get => currentPoint; set => currentPoint = value; }
    public IInteractionHelper CurrentInteractionHelper { get; set; }

    public bool isMainMenuChick;
    public bool outOfBounds {
        get;
        set;
    }

    public bool endSpawnState;

    public GameObject actionTargetOBJ;

    /// <summary>
    /// Gate for Update and FixedUpdate: false until Start finishes, while in the coop and after
    /// OnDisable.
    /// </summary>
    bool aiActive;

    public int chessCount;

    /// <summary>
    /// The explicit IAI member exposes the same ChickenMovement as its AIMovementBase.
    /// </summary>
    AIMovementBase IAI.Movement => Movement;

    private ConstructionHandler constructionHandler;

    private Collider myCollider;

    /// <summary>
    /// Set by other code, or in Start for menu and race chickens; InitializeFSM hands it to the
    /// machine.
    /// </summary>
    public IState startState;

    /// <summary>
    /// Once true on either side of a request, WantsToTalk accepts at once; Start resets it.
    /// </summary>
    public bool HasAgreedToTalk {
        get;
        set;
    }

    private void Awake() {
        // Main-menu chickens return before any wiring, leaving MyAnim, Movement, talkHandler and
        // the states list unset for them.
        if(isMainMenuChick) { return; }

        MyAnim = GetComponent<ChickenAnimatorController>();

        _rnd = new System.Random(UnityEngine.Random.Range(0, 100));

        myTransform = transform;

        myActions = GetComponent<Actions>();

        talkHandler = GetComponent<ChickenEmoteHandler>();

        // The emote handler shares this chicken's animator controller.
        talkHandler.anim = MyAnim;

        // Movement takes the GroupManager found in the children, and MyGroup reads and writes
        // through it.
        Movement = new ChickenMovement(this, GetComponentInChildren<GroupManager>());

        // Must run before any ChangeState(string), which looks names up in this list.
        AddStates();

        eventManager = GetComponent<ChickenEventManager>();

        // Integer Range excludes its max, so each chicken waits 10 to 34 whole seconds between
        // stumble rolls.
        minTimeBetweenStumbles = UnityEngine.Random.Range(10, 35);
        myRenderer = GetComponentInChildren<Renderer>();
    }

    protected virtual void Start() {
        currentInteractionObjectIndex = 0;
        isPerching = false;

        HasAgreedToTalk = false;

        toGoTo = null;
        // Peck interval of 1 to 2 seconds, drawn per chicken.
        peckTime = UnityEngine.Random.Range(1f, 2f);

        if(isMainMenuChick) {
            startState = SpawnState.instance;
        }

        // The race check comes second, so a racing chicken starts in RaceState even if it is also
        // a menu chicken.
        if (racingChook) {
            startState = RaceState.instance;
        }
        InitializeFSM();

        // Collider used to ignore collisions with buildings and scenery; falls back to a child
        // SphereCollider.
        myCollider = GetComponent<SphereCollider>();

        if (myCollider == null) {
            myCollider = GetComponentInChildren<SphereCollider>();
        }

        // Main-menu chickens, and non-legendary chickens with no Chicken data, stop here, so they
        // never subscribe to construction or hatch events; aiActive stays false but for racers.
        if(isMainMenuChick || (ThisChicken == null && GetType() != typeof(LegendaryChickenAI))) { aiActive = racingChook; return; }

        myBio = ThisChicken?.myBio;

        // Has to follow the myBio assignment, since the favourite-type bonus reads it.
        AssignExtraChance();

        transform.name = ThisChicken?.Name;

        constructionHandler = GameObject.FindObjectOfType<ConstructionHandler>();

        // These subscriptions are removed in OnDisable and added again in BeginExitCoop.
        constructionHandler.OnConstruct += OnNewBuilding;
        constructionHandler.BuildingDeleted += BuildingDeleted;

        ChickenHandler.instance.OnHatch += OnHatch;

        Movement.usingAStar = true;
        // A chicken saved as in the coop is handed to AIManager and stays inactive until
        // BeginExitCoop; legendary chickens skip this test and always activate.
        if(GetType() != typeof(LegendaryChickenAI) && ThisChicken.isInCoop) {
            AIManager.ChickenEnterCoop(this);
            Debug.Log("in COop");
        }
        else { aiActive = true; }
    }

    /// <summary>
    /// Replaces any existing machine, so calling it again restarts from startState; timestamps use
    /// game time from TimeOfDay, not Unity time.
    /// </summary>
    public void InitializeFSM() {
        _myStateMachiene = new StateMachiene();
        _myStateMachiene.InitFSM(startState, this);
        lastStateChangeTime = TimeOfDay.TotalTimeInSeconds;
    }

    /// <summary>
    /// Unsubscribes first, then a chicken caught in ExitCoop is put back through EnterCoop, so its
    /// data says it is in the coop.
    /// </summary>
    private void OnApplicationQuit() {
        OnDisable();
        if(currentState.Contains("ExitCoop")) {
            EnterCoop();
        }
    }

    public void OnDisable() {
        // constructionHandler is only set once Start reaches the subscriptions, hence the check
        // before removing handlers.
        if(isMainMenuChick) { return; }
        aiActive = false;
        if (constructionHandler) {
            constructionHandler.BuildingDeleted -= BuildingDeleted;
            constructionHandler.OnConstruct -= OnNewBuilding;
        }
        ChickenHandler.instance.OnHatch -= OnHatch;
    }

    protected void FixedUpdate() {
        if (!aiActive) { return; }
        // lockMovement, set by stumbles and tap interactions, freezes steering; currentSpeed
        // mirrors the rigidbody speed.
        Movement.FixedUpdate(lockMovement);
        currentSpeed = Movement.myRigidbody.velocity.magnitude;
    }

    protected virtual void Update() {
        if (!aiActive) { return; }

        if (!gameObject.activeInHierarchy) { return; }

        // While the achievement dance plays, nothing else runs; after timeToDance seconds movement
        // resumes and the dance flag clears.
        if(achComplete) {
            if (TimeOfDay.TotalTimeInSeconds - timeDanceStart > timeToDance) {
                achComplete = false;
                ResumeMovement();
                DisableAnimation("Dance");
            }
            return;
        }

        // The machine runs before the checks below, so a state it enters shows in currentState in
        // the same frame.
        _myStateMachiene.UpdateFSM();

        if (_myStateMachiene.CurrentState == null) { return; }

        currentState = _myStateMachiene.CurrentState.NameID;

        // Spawn owns the chicken completely: no steering, stuck, bounds or stumble checks until it
        // leaves.
        if(currentState == SpawnState.instance.NameID) { return; }

        // An interaction point whose position is exactly the origin is treated as unusable, and
        // the action is abandoned for Wander.
        if (CurrentInteractionPoint != null && CurrentInteractionPoint.thisInteractionPoint == Vector3.zero) {
            ChangeState(Wander.instance);
        }
        Movement.Update();
        distanceToPoint = Movement.dstToPathTarget;

        if (buddyChicken) {
            // The buddy's rigidbody is refreshed every frame for the steering code.
            Movement.buddy = buddyChicken.Movement.myRigidbody;
        }

        if(isMainMenuChick) { return; }

        // The stuck check runs at most every 2 seconds of game time, never in the first 5, and
        // never while perching or racing. Example: a chicken with a non-kinematic body that moved
        // 0.4 units since the last check (minDstToMove 1) is stuck and, if not at its target,
        // starts flying.
        if (TimeOfDay.TotalTimeInSeconds > 5f && TimeOfDay.TotalTimeInSeconds - lastCheck > 2f && !isPerching && !racingChook) {
            // Returning here skips the rest of Update during farm entry, including the bounds and
            // stumble checks.
            if(currentState.Contains("EnterFarm")) { return; }
            if (CheckStuck()) {
                if(!isFlying && !AtWantedLocation()) {
                    BeginFlyToTarget();
                }
            }
            else if (isFlying && MyGroup.intersectingColliders <= 0) {
                // A flying chicken that no longer overlaps group colliders lands, unless it is
                // already within slowDownDistance; then it tightens arrival to 0.15 and skips the
                // rest of this frame.
                if(Movement.dstToPathTarget < Movement.Stats.slowDownDistance) {
                    Movement.Stats.maxDstToBeAtLocation = 0.15f;
                    return;
                }
                else { StopFlying(); }
            }
        }

        // Flight ends when the body turned kinematic, or when it is within slow-down distance with
        // no overlaps. Below 3.5 units, slowDownDistance is raised from the -1 set by
        // BeginFlyToTarget to 3.5, so the landing test can pass.
        if (isFlying && !racingChook) {
            if(Movement.dstToPathTarget < 3.5f) {
                Movement.Stats.slowDownDistance = 3.5f;
            }
            if (Movement.myRigidbody.isKinematic || Movement.dstToPathTarget < Movement.Stats.slowDownDistance && MyGroup.intersectingColliders <= 0) { StopFlying(); }
        }

        if (!MyAnim.gameObject.activeInHierarchy) { return; }

        AnimatorStateInfo animState = MyAnim.myAnimator.GetCurrentAnimatorStateInfo(0);

        // Once a Flap clip is 85% done, the flap flag clears; racers then land if nothing
        // overlaps, or else keep flying.
        if(animState.tagHash == Animator.StringToHash("Flap") && animState.normalizedTime > 0.85f) {
            DisableAnimation("IsFlapping");
            if(racingChook) {
                if (MyGroup.intersectingColliders == 0) {
                    StopFlying();
                }
                else {
                    EnableAnimation("Fly");
                }
            }
        }

        // Racers also land late in the Fly clip when nothing overlaps them.
        if(racingChook && animState.tagHash == Animator.StringToHash("Fly") && animState.normalizedTime > 0.8f && MyGroup.intersectingColliders == 0) {
            StopFlying();
        }

        // With changeState set, any state other than Wander that has run longer than
        // maxTimeInState (40 s by default) falls back to Wander.
        if (TimeOfDay.TotalTimeInSeconds - timeStartState > maxTimeInState && this.currentState != Wander.instance.NameID && changeState) { ChangeState(Wander.instance); }

        // Leaving the current farm bounds switches to ChickenOutOfBounds, except while leaving the
        // farm or racing.
        if (FarmBoundsHandler.instance != null && currentState != LeaveFarm.instance.NameID && currentState != RaceState.instance.NameID && !FarmBoundsHandler.instance.CurrentFarmBounds.Contains(myTransform.position)) {
            ChangeState(ChickenOutOfBounds.instance);
        }

        // Every minTimeBetweenStumbles seconds, a stumbleChance percent roll (10 by default) is
        // made. A perching chicken drops off and uses StumbleNum 0, and moving faster than 0.6
        // overrides that with 1. A still, grounded chicken rolls but shows nothing.
        if(TimeOfDay.TotalTimeInSeconds - lastStumbleCheck > minTimeBetweenStumbles) {
            lastStumbleCheck = TimeOfDay.TotalTimeInSeconds;

            if(currentState == "RaceFinished") { return; }

            if(DiceRoll(stumbleChance)) {
                int animNum = -1;

                if(isPerching) {
                    animNum = 0;
                    EndPerch();
                }

                if(Movement.myRigidbody.velocity.magnitude > 0.6f) {
                    animNum = 1;
                }

                if(animNum != -1) {
                    EnableAnimation("Stumble");
                    MyAnim.SetAnimatorFloat("StumbleNum", animNum);
                }
            }
        }
    }

    /// <summary>
    /// Reacts only when the deleted building is the target or the chicken's parent. Sleeping
    /// chickens restart Sleep in place; others go to Wander, and a percher is put back under the AI
    /// manager with gravity on.
    /// </summary>
    private void BuildingDeleted(BuildingInScene building) {
        if(building == toGoTo || myTransform.parent == building.transform) {
            if (currentState.Contains("Sleep")) { Sleep.instance.StartState(this); return; }
            ChangeState(Wander.instance);
            if(isPerching) {
                EndPerch();
                myTransform.parent = AIManager.AIManagerTransform();
                ResumeMovement();
                Movement.myRigidbody.useGravity = true;
            }
        }
    }

    private void OnNewBuilding(int buildingID) {
        // The favourite type gets a Love emote at any distance. Otherwise only chickens within
        // maxDstForBuildingPlaceEmote react, and only to Fun buildings, with Happy. Emote delays
        // are random from 0 to 1 second.
        if (GameController.instance.BaseBuildings[buildingID].aiHelperTyper == myBio.favType) {
            talkHandler.PlayEmote(EmoteType.Love, UnityEngine.Random.Range(0f, 1f));
            return;
        }

        // buildingID is the base building's; the building just placed is still the handler's current one.
        Vector3 helperPos = constructionHandler.CurrentBuilding.buildingPosition.Value();

        float dstToHelper = Vector3.Distance(helperPos, myTransform.position);

        if (dstToHelper > maxDstForBuildingPlaceEmote) { return; }

        if (GameController.instance.BaseBuildings[buildingID].Category == Building.BCategory.Fun) {
            talkHandler.PlayEmote(EmoteType.Happy, UnityEngine.Random.Range(0f, 1f));
            return;
        }
    }

    /// <summary>
    /// Every timeBetweenStaminaChecks seconds stamina drops by 5, and at zero or below movement
    /// stops. Example: stamina 12 goes 7, 2, -3 and stops on the third check.
    /// </summary>
    public void CheckStamina() {
        if (TimeOfDay.TotalTimeInSeconds - StaminaCheckTime > timeBetweenStaminaChecks) {
            stamina -= 5;
            StaminaCheckTime = TimeOfDay.TotalTimeInSeconds;
            if (stamina <= 0) {
                Movement.StopMovement();
            }
        }
    }

    private void OnHatch(int ID) {
        // Takes the chick's position from the last entry of AIManager.allAIInScene; the ID
        // argument is not read.
        Vector3 chickPos = AIManager.allAIInScene[AIManager.allAIInScene.Count - 1].myTransform.position;

        float dstToChick = Vector3.Distance(chickPos, myTransform.position);

        if (dstToChick > maxDstForBuildingPlaceEmote) { return; }

        talkHandler.PlayEmote(EmoteType.Love, UnityEngine.Random.Range(0f, 1f));
    }

    float lastTap;
    public void TapDestructible(RaceObject obj) {
        // Throttles hits to one per 0.15 s of game time; a throttled tap is dropped, not queued.
        if(TimeOfDay.TotalTimeInSeconds - lastTap < 0.15f) { return; }
        obj.OnHit();
        lastTap = TimeOfDay.TotalTimeInSeconds;
    }

    public void PlayEmote(EmoteType type, float delay) {
        talkHandler.PlayEmote(type, delay);
    }

    /// <summary>
    /// Adds 15 percentage points to every action that needs the favourite object type, so a 30%
    /// action becomes 45; the change is made in place on the Actions component.
    /// </summary>
    private void AssignExtraChance() {
        if(myBio == null) { return; }
        if (myBio.favType == default(AIInteractionEnum) || myBio.favType == AIInteractionEnum.None) { return; }
        for (int i = 0; i < myActions.myActions.Length; i++) {
            if (myActions.myActions[i].variables.objectReaquired == myBio.favType) {
                myActions.myActions[i].variables.chanceToHappen += 15f;
            }
        }
    }

    public void EndSpawnState() {
        endSpawnState = true;
    }

    /// <summary>
    /// Tries to start an action first. If none is chosen, it moves the wander target to a random
    /// spot and requests a path. Returns true only when an action state was entered.
    /// </summary>
    public bool GetNextWanderLocation() {
        if (CanPerformAction()) {
            if (GetNextAction()) {
                _timeOfLastPerform = TimeOfDay.TotalTimeInSeconds;
                return true;
            }
        }
        Movement.MoveWanderTargetToRandomLocation();
        RequestPath();
        return false;
    }

    /// <summary>
    /// Copies the stat set at index for this chicken's slot in its race team. A slowDownDistance of
    /// -1 means no distance is below it, so slow-down checks never trigger.
    /// </summary>
    public void ApplyRaceStats(int index) {
        RaceTeam team = GlobalEventManager.instance.GetPlayerRaceTeam(this);
        if (team == null) { 
            Debug.Log("THIS");
            Movement.Stats.slowDownDistance = -1;
            return; }
        var stat = team.chookStats[team.insChicken.IndexOf(this)][index];
        Movement.Stats.timeToReachTargetSpeed = stat.timeToReachTargetSpeed;
        Movement.Stats.currentSpeed = stat.currentSpeed;
        Movement.Stats.maxAcceleration = stat.maxAcceleration;
        Movement.Stats.maxForce = stat.maxForce;
        Movement.Stats.slowDownDistance = -1;
    }

    public void Race() {
        ResumeMovement();
    }

    public void NewChess() {
        chessCount = 0;
    }

    public void NewChessTurn() {
        chessCount++;
    }

    public void SetTeamBuilding(BuildingInScene building) {
        toGoTo = building;
    }

    /// <summary>
    /// True after more than 10 turns since NewChess.
    /// </summary>
    public bool ForceStopChess() {
        return (chessCount > 10);
    }

    /// <summary>
    /// Forced or locked actions win at once, in array order, and lockToAction also clears
    /// canChangeState. Otherwise each action must pass its own chance roll, and the passing ones
    /// then draw 0 to 99; the highest draw wins and a tie keeps the earlier. Example: 50% and 20%
    /// actions both pass and draw 41 and 77, so the second wins. A draw of 0 cannot win, as
    /// currentMax starts at 0.
    /// </summary>
    private bool GetNextAction() {
        int winningIndex = -1;
        int currentMax = 0;

        for (int i = 0; i < myActions.myActions.Length; i++) {
            if(myActions.myActions[i].forceAction || myActions.myActions[i].lockToAction) {
                ChangeState(myActions.myActions[i].variables.name);
                lastAction = myActions.myActions[i];
                lastAction.forceAction = false;
                if(myActions.myActions[i].lockToAction) {
                    canChangeState = false;
                }
                return true;
            }
            if (DiceRoll(myActions.myActions[i].variables.chanceToHappen)) {
                int currentDice = DiceRoll();
                if (currentDice > currentMax) {
                    currentMax = currentDice;
                    winningIndex = i;
                }
            }
        }

        if (winningIndex == -1) {
            return false;
        }

        // Picking the previous action again yields false, so the caller wanders instead.
        if(lastAction != null && myActions.myActions[winningIndex] == lastAction) { return false; }
        ChangeState(myActions.myActions[winningIndex].variables.name);
        lastAction = myActions.myActions[winningIndex];
        return true;
    }
    /// <summary>
    /// Skips pathing when the current path already ends within slowDownDistance of the path target.
    /// When slowDownDistance is -1, as while flying or racing, this never passes and every call
    /// repaths.
    /// </summary>
    public void RequestPath() {
        AStar.Path path = Movement.aStar.CurrentPath;

        if(path != null && Vector3.Distance(path.lookPoints[path.finishIndex], Movement.PathTarget().position) < Movement.Stats.slowDownDistance) {
            return;
        }

        Movement.GetNewPath();
    }

    private float lastDanceEmote;

    private float timeBetweenEmotes = 5f;

    public bool CheckDanceEmote() {
        // Zero means no dance emote has been played yet; otherwise an emote is allowed once
        // timeBetweenEmotes (5 s) has passed.
        if (lastDanceEmote == 0 || TimeOfDay.TotalTimeInSeconds - lastDanceEmote > timeBetweenEmotes) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The leader exclaims at once, and followers send Love 1 to 1.35 s later, so the emotes
    /// stagger.
    /// </summary>
    public void PlayDanceEmote() {
        if (MyGroup.isLeader) {
            PlayEmote(EmoteType.Exclaim, 0);
        }
        else {
            PlayEmote(EmoteType.Love, UnityEngine.Random.Range(1f, 1.35f));
        }
        lastDanceEmote = TimeOfDay.TotalTimeInSeconds;
    }

    //Roll a dice using custom probability, output is with multiplied to get percentage
    public bool DiceRoll(float chanceTo) {
        // With draws of 0 to 99, chanceTo 45 passes on 45 of 100 values; 0 or less never passes
        // and 100 or more always does.
        int diceRollResult = _rnd.Next(0, 100);

        return diceRollResult < chanceTo;
    }

    //Roll a Dice, output is range 0-100
    public int DiceRoll() {
        return _rnd.Next(0, 100);
    }

    /// <summary>
    /// Sleeping and perching chickens stay put, and a wandering one retargets its own position.
    /// Pumpkin and coop states carry on, and any other state drops to Wander.
    /// </summary>
    public void CantGetPath() {
        if (currentState == "Sleep" || isPerching) { return; }
        if(currentState == "Wander") { Movement.MoveWanderTargetToLocation(myTransform.position, false); return; }
        if (currentState.Contains("Pumpkin") || currentState.Contains("Coop")) { return; }

        ChangeState(Wander.instance);
    }

    public bool AtWantedLocation() {
        // A flying chicken never counts as arrived.
        if (isFlying) { return false; }
        return Movement.AtWantedLocation();
    }

    /// <summary>
    /// Cleared by lockToAction and BeginLeaveFarm. While false, both ChangeState overloads ignore
    /// requests, but ForceState and ResetState still switch.
    /// </summary>
    public bool canChangeState = true;

    public bool isStuck;

    public float distanceToPoint;

    /// <summary>
    /// Distance a chicken must cover between stuck checks, about 2 s apart, to count as moving.
    /// </summary>
    public float minDstToMove = 1f;

    private float lastCheck;

    /// <summary>
    /// The first call only records a baseline, since oldPosition starts at zero. After that, moving
    /// less than minDstToMove counts as stuck unless the body is kinematic. Each call updates the
    /// baseline and lastCheck.
    /// </summary>
    private bool CheckStuck() {
        if (oldPosition == Vector3.zero) {
            isStuck = false;
            oldPosition = myTransform.position;
            lastCheck = TimeOfDay.TotalTimeInSeconds;
            return isStuck;
        }
        if((myTransform.position - oldPosition).magnitude < minDstToMove) {
            if(!Movement.myRigidbody.isKinematic) {
                isStuck = true;
            }
            else { isStuck = false; }
        }
        else { isStuck = false; }
        oldPosition = myTransform.position;
        lastCheck = TimeOfDay.TotalTimeInSeconds;
        return isStuck;
    }

    /// <summary>
    /// Frees this chicken's slot on the helper and forgets the point.
    /// </summary>
    public void DeRegisterAIToHelper() {
        AIInteractionManager.UnRegisterAIToHelper(CurrentInteractionHelper, this);
        CurrentInteractionPoint = null;
    }

    private Vector3 oldPosition = Vector3.zero;

    /// <summary>
    /// Sets the Sleep chance to 65 to 99 for the night; BeginExitCoop later sets it to -1, which
    /// DiceRoll never passes.
    /// </summary>
    public void BeginNight() {
        for (int i = 0; i < myActions.myActions.Length; i++) {
            if (myActions.myActions[i].variables.name == "Sleep") {
                myActions.myActions[i].variables.chanceToHappen = UnityEngine.Random.Range(65, 100);
                break;
            }
        }
    }

    private void OnCollisionEnter(Collision collision) {
        if(isMainMenuChick) { return; }
        // After first contact, this chicken's collider ignores any object whose name contains
        // Path, Park, Pond, Patch or Bush.
        if (collision.transform.name.Contains("Path") || collision.transform.name.Contains("Park") || collision.transform.name.Contains("Pond") || collision.transform.name.Contains("Patch") || collision.transform.name.Contains("Bush")) {
            Physics.IgnoreCollision(myCollider, collision.collider);
        }
    }


    /// <summary>
    /// Seconds the AchComplete dance lasts before Update resumes movement.
    /// </summary>
    private float timeToDance = 6;

    //begin the action, find path to building, reserve a point with correct type
    public bool BeginAction(BuildingInScene buildingToGoTo) {
        // Clears the fly and wait latches so this action starts its own timers.
        flyTimeSet = false;

        timeSet = false;

        lastCheck = TimeOfDay.TotalTimeInSeconds;

        // Collision with the previous target building comes back, unless it is a park or the
        // chicken is exiting the coop.
        if (toGoTo != null && toGoTo != buildingToGoTo && !toGoTo.thisBuilding.Name.Contains("Park") && currentState != "ExitCoop") {
            Physics.IgnoreCollision(myCollider, toGoTo.GetComponent<Collider>(), false);
        }

        if (buildingToGoTo != null) {
            // A building with exactly one helper selects it; otherwise the helper already in
            // CurrentInteractionHelper is used.
            if (buildingToGoTo.myHelpers.Length == 1) {
                CurrentInteractionHelper = buildingToGoTo.myHelpers[0];
            }
            if (CurrentInteractionHelper == null) { return false; }
            // On registration it takes a point, marks it used and ignores the building's collider
            // so the chicken can reach the point. A missing point undoes the registration, and a
            // refused registration clears toGoTo.
            if (AIInteractionManager.RegisterAIToHelper(CurrentInteractionHelper, this)) {
                toGoTo = buildingToGoTo;
                currentPoint = AIInteractionManager.GetPoint(CurrentInteractionHelper, this);
                if (currentPoint == null) { AIInteractionManager.UnRegisterAIToHelper(CurrentInteractionHelper, this); return false; }
                currentPoint.beingUsed = true;
                currentPoint.movingBack = false;
                Physics.IgnoreCollision(myCollider, toGoTo.GetComponent<Collider>(), true);
                return true;
            }
            else { toGoTo = null; }
        }

        return false;
    }

    public void ResetTimer() {
        timeSet = false;
    }

    /// <summary>
    /// Moves to another point on the same helper: it releases the old point, reserves a new one and
    /// paths there. With no free point, the chicken wanders.
    /// </summary>
    public void ContinueAction() {
        if (toGoTo == null) { return; }
        timeSet = false;
        if (currentPoint != null) {
            currentPoint.beingUsed = false;
        }

        currentPoint = AIInteractionManager.GetPoint(CurrentInteractionHelper, this);
        if (currentPoint != null) {
            currentPoint.beingUsed = true;
            Movement.MoveWanderTargetToLocation(GetPointPosition(), false);
            RequestPath();
        }
        else { ChangeState(Wander.instance); }
    }

    

    /// <summary>
    /// Sprint settings are speed 2.5, a 0.5 s ramp and acceleration 50; StopNip restores 1, 1.4 and
    /// 6.
    /// </summary>
    public void RunAway() {
        ResumeMovement();
        Movement.Stats.currentSpeed = 2.5f;
        Movement.Stats.timeToReachTargetSpeed = 0.5f;
        Movement.Stats.maxAcceleration = 50;
    }

    public void GotNipped() {
        ResumeMovement();
        Movement.Stats.currentSpeed = 2.5f;
        Movement.Stats.timeToReachTargetSpeed = 0.5f;
        Movement.Stats.maxAcceleration = 50;
        MyAnim.EnableAnimation("IsFlapping");
        nipped = true;
    }

    public bool nipped {
        get;
        private set;
    }

    /// <summary>
    /// Also drops the current path and sets slowDownDistance back to 3.5.
    /// </summary>
    public void StopNip() {
        ResumeMovement();
        Movement.aStar.RemovePath();
        Movement.Stats.currentSpeed = 1f;
        Movement.Stats.timeToReachTargetSpeed = 1.4f;
        Movement.Stats.maxAcceleration = 6;
        Movement.Stats.slowDownDistance = 3.5f;
        nipped = false;
        DisableAnimation("IsFlapping");
    }

    public void BeginCheckFlyTo() {
        // Starts the fly-to timer once per action; BeginAction clears flyTimeSet.
        if (flyTimeSet) { return; }
        timeStartChecking = TimeOfDay.TotalTimeInSeconds;
        flyTimeSet = true;
    }

    public bool BeginFly() {
        // True once the chicken is stuck and more than timeTillFlyToPos seconds have passed since
        // BeginCheckFlyTo.
        if(!isStuck) { return false; }
        return TimeOfDay.TotalTimeInSeconds - timeStartChecking > timeTillFlyToPos;
    }

    public void BeginLeaveFarm() {
        // The state change comes before canChangeState is cleared, since ChangeState refuses every
        // request once it is false.
        ChangeState(LeaveFarm.instance);
        AIManager.RemoveChickenFromFarm(this);
        canChangeState = false;
    }

    public bool StartLeavingFarm() {
        InteractionHelperBase farmEntrance = GameController.instance.GateHelper;
        // Reserves a point at the farm gate helper; false if the gate will not register this
        // chicken.
        if (AIInteractionManager.RegisterAIToHelper(farmEntrance, this)) {
            currentPoint = AIInteractionManager.GetPoint(farmEntrance, this);
            return true;
        }
        return false;
    }

    public bool ReachActionTarget() {
        // True only on the first call after a reset, recording the arrival time; later calls
        // return false and keep that time.
        if (timeSet) { return false; }
        _timeReachTarget = TimeOfDay.TotalTimeInSeconds;
        timeSet = true;
        return true;
    }
    
    public bool Peck() {
        // Starts a peck when none has happened yet or more than peckTime has passed, and reports
        // whether it did.
        if(TimeOfDay.TotalTimeInSeconds - lastPeck > peckTime || lastPeck == 0) {
            MyAnim.EnableAnimation("Peck");
            lastPeck = TimeOfDay.TotalTimeInSeconds;
            return true;
        }
        return false;
    }

    public void StopPeck() {
        MyAnim.DisableAnimation("Peck");
    }
    float peckTime;
    public bool approachingRaceStart;

    public bool racingChook;

    public Renderer myRenderer;

    private float timeDanceStart;

    private bool achComplete;

    /// <summary>
    /// Update skips all AI while achComplete is set, until timeToDance seconds from now.
    /// </summary>
    public void AchComplete() {
        Movement.StopMovement();
        EnableAnimation("Dance");
        achComplete = true;
        timeDanceStart = TimeOfDay.TotalTimeInSeconds;
    }

    public int stamina;
    private float StaminaCheckTime;

    public float timeBetweenStaminaChecks = 5f;

    public float currentSpeed;

    //Race functions//

    bool flyTimeSet;

    public void BeginStumble() {
        // lockMovement stays set until StopStumble, so any ResumeMovement in between fails.
        lockMovement = true;
        StopMovement();
    }

    /// <summary>
    /// Switches to flight: layer 15, no gravity, no slow-down and a looser arrival radius of 0.5,
    /// with a small group trigger on layer 19. StopFlying restores layer 10, radius 4 and layer 13.
    /// </summary>
    public void BeginFlyToTarget() {
        if (isFlying) { return; }
        EnableAnimation("Fly");
        gameObject.layer = 15;
        Movement.Stats.maxDstToBeAtLocation = 0.5f;
        Movement.Stats.slowDownDistance = -1;
        Movement.myRigidbody.useGravity = false;
        isFlying = true;

        groupTriggerCollider.radius = 0.8f;
        groupTriggerCollider.gameObject.layer = 19;

        MyGroup.AIFlying();
    }

    public void StopFlying() {
        if (!isFlying) { return; }
        DisableAnimation("Fly");
        DisableAnimation("IsFlapping");
        gameObject.layer = 10;
        Movement.myRigidbody.useGravity = true;
        isFlying = false;
        // Racers and menu chickens return after the animation, layer and gravity reset, leaving
        // group and steering settings as they were.
        if (racingChook) { return; }
        if(isMainMenuChick) { return; }
        MyGroup.AIStopFlying();
        groupTriggerCollider.radius = 4;
        groupTriggerCollider.gameObject.layer = 13;
        Movement.Stats.slowDownDistance = 3.5f;
        Movement.Stats.maxDstToBeAtLocation = 0.15f;
    }

    public bool sliding;

    public SphereCollider groupTriggerCollider;

    #region States

    /// <summary>
    /// Registers the states that ChangeState(string) can find by NameID. SpawnState, RaceState and
    /// ChickenOutOfBounds are not listed and are entered by instance.
    /// </summary>
    protected virtual void AddStates() {
        states.Add(Wander.instance);
        states.Add(Eat.instance);
        states.Add(Drink.instance);
        states.Add(FollowChicken.instance);
        states.Add(TalkToChicken.instance);
        states.Add(Perch.instance);
        states.Add(PlayInPond.instance);
        states.Add(Sleep.instance);
        states.Add(CongaState.instance);
        states.Add(LeaveFarm.instance);
        states.Add(GroupLeaveFarm.instance);
        states.Add(TakeBath.instance);
        states.Add(JukeBox.instance);
        states.Add(PumpkinEvent.instance);
        states.Add(PlayInPool.instance);
        states.Add(ArcadeCabinet.instance);
        states.Add(RunToCoop.runToCoop);
        states.Add(DanceState.instance);
        states.Add(BiteChicken.instance);
        states.Add(ExitCoop.instance);
        states.Add(Chess.instance);
        states.Add(ChickenSelectedInMenu.instance);
        states.Add(PlayInPark.instance);
    }

    /// <summary>
    /// Works like ChangeState but ignores canChangeState; it still skips inactive objects and
    /// switching to the current state.
    /// </summary>
    public void ForceState(IState state) {
        if (!gameObject.activeInHierarchy) { return; }

        if (_myStateMachiene == null || _myStateMachiene.CurrentState.NameID == state.NameID) { return; }
        _myStateMachiene.ChangeState(state);
        lastStateChangeTime = TimeOfDay.TotalTimeInSeconds;
        timeStartState = TimeOfDay.TotalTimeInSeconds;
    }

    /// <summary>
    /// Both timestamps reset, which restarts the maxTimeInState timeout.
    /// </summary>
    public void ChangeState(IState state) {
        if (!gameObject.activeInHierarchy) { return; }

        if (_myStateMachiene == null || _myStateMachiene.CurrentState.NameID == state.NameID || !canChangeState) { return; }
        _myStateMachiene.ChangeState(state);
        lastStateChangeTime = TimeOfDay.TotalTimeInSeconds;
        timeStartState = TimeOfDay.TotalTimeInSeconds;
    }

    /// <summary>
    /// Resolves the name through GetState, so only names registered in AddStates map to a state.
    /// </summary>
    public void ChangeState(string name) {
        if (!gameObject.activeInHierarchy) { return; }

        if (_myStateMachiene.CurrentState.NameID == name || !canChangeState) { return; }
        lastStateChangeTime = TimeOfDay.TotalTimeInSeconds;
        _myStateMachiene.ChangeState(GetState(name));
        timeStartState = TimeOfDay.TotalTimeInSeconds;
    }

    /// <summary>
    /// Linear search by NameID; null when no state matches.
    /// </summary>
    private IState GetState(string name) {
        for (int i = 0; i < states.Count; i++) {
            if (states[i].NameID == name) {
                return states[i];
            }
        }
        return null;
    }

    #endregion

    /// <summary>
    /// No actions in the first 3 s of game time. After that, once the cooldown has passed or
    /// nothing was ever performed, a 45% roll decides. Example: 12 s after the last action, draws
    /// of 0 to 44 allow one.
    /// </summary>
    public bool CanPerformAction() {
        if(TimeOfDay.TotalTimeInSeconds < 3) { return false; }

        if (TimeOfDay.TotalTimeInSeconds - _timeOfLastPerform > _minTimeToWait || _timeOfLastPerform == 0) {
            if(DiceRoll(45)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes the chicken from the farm, its group and the gate helper, then deactivates it, which
    /// runs OnDisable.
    /// </summary>
    public void LeftFarm() {
        AIManager.RemoveChickenFromFarm(this);
        GroupManagement.AILeaveGroup(MyGroup, MyGroup.ThisAIsGroup());
        AIInteractionManager.UnRegisterAIToHelper(GameController.instance.GateHelper, this);
        gameObject.SetActive(false);
    }

    public bool WaitedLongEnough() {
        // False until ReachActionTarget has latched; then true once _timeToWait seconds have
        // passed.
        if (!timeSet) { return false; }
        return (TimeOfDay.TotalTimeInSeconds - _timeReachTarget > _timeToWait);
    }

    //steering connected methods

    public BuildingInScene GetBuilding(AIInteractionEnum typeTag) {
        return GameController.instance.GetBuildingOfType(typeTag);
    }

    /// <summary>
    /// Looks up the coop by ThisChicken's AssignedCoopID.
    /// </summary>
    public BuildingInScene GetCoop() {
        return GameController.instance.GetCoop(ThisChicken.AssignedCoopID);
    }

    /// <summary>
    /// Parents the chicken to the interaction point at zero offset, with gravity off and movement
    /// stopped, so it rides the point. The point's parent name picks flapping or flying.
    /// </summary>
    public void BeginPoolJump() {
        Movement.MoveWanderTargetToLocation(currentPoint.transform.parent.position, false);
        myTransform.parent = currentPoint.transform;
        myTransform.localPosition = Vector3.zero;
        Movement.myRigidbody.useGravity = false;
        StopMovement();
        if (CurrentInteractionPoint.transform.parent.name.Contains("AI Interaction")) {
            MyAnim.EnableAnimation("IsFlapping");
        }
        else {
            MyAnim.EnableAnimation("Fly");
        }
    }



    /// <summary>
    /// Puts the chicken back under the AI manager, switches to swimming and continues to another
    /// point on the same helper. A pool helper is told the board is free.
    /// </summary>
    public void EndPoolJump() {
        myTransform.parent = AIManager.AIManagerTransform();
        Movement.myRigidbody.useGravity = true;
        ResumeMovement();
        MyAnim.DisableAnimation("Fly");
        MyAnim.EnableAnimation("Swim");
        ContinueAction();
        DisableAnimation("IsFlapping");


        if (!(CurrentInteractionHelper is PoolInteractionHelper pool)) { return; }
        pool.AIStopUsingBoard();
    }

    public void BeginPerch() {
        // Runs only when not already perching and the path target lies within 0.5 of the point. It
        // then swaps in the AIInteractionPoint on the point or its parents and attaches the
        // chicken there without gravity.
        if (isPerching || Vector3.Distance(currentPoint.thisInteractionPoint, Movement.PathTarget().position) > 0.5f) { return; }
        isPerching = true;
        currentPoint = currentPoint.GetComponentInParent<AIInteractionPoint>();
        Movement.MoveWanderTargetToLocation(currentPoint.transform.parent.position, false);
        myTransform.parent = currentPoint.transform;
        myTransform.localPosition = Vector3.zero;
        Movement.myRigidbody.useGravity = false;
        StopMovement();
        MyAnim.EnableAnimation("IsFlapping");
        CurrentInteractionPoint.beingUsed = true;
    }

    public void EndPerch() {
        // Skips only when already off the perch and parented to the AI manager. It marks the point
        // as moving back and restores gravity, but does not change the parent.
        if (!isPerching && myTransform.parent == AIManager.AIManagerTransform()) { return; }
        isPerching = false;

        if (CurrentInteractionPoint != null) {
            CurrentInteractionPoint.movingBack = true;
        }

        Movement.myRigidbody.useGravity = true;
        MyAnim.EnableAnimation("IsFlapping");
    }

    public void StopMovement() {
        Movement.StopMovement();

        // Changes the idle variant at most every 1.5 s.
        if (TimeOfDay.TotalTimeInSeconds - lastIdleCheck > minTimeToChangeIdle || lastIdleCheck == 0) {
            MyAnim.SetAnimatorFloat("IdleNum", UnityEngine.Random.Range(0, 1));
            lastIdleCheck = TimeOfDay.TotalTimeInSeconds;
        }
    }

    private float lastIdleCheck;

    private float minTimeToChangeIdle = 1.5f;

    public bool ResumeMovement() {
        // Fails while lockMovement is set. On success it resets lastCheck, so the stuck check
        // measures from the restart.
        if (!lockMovement && Movement.ResumeMovement()) {
            lastCheck = TimeOfDay.TotalTimeInSeconds;  
            return true;
        }
        return false;
    }

    /// <summary>
    /// Releases the helper, deactivates the AI, marks the save data as in the coop and hands off to
    /// AIManager; BeginExitCoop reverses this.
    /// </summary>
    public void EnterCoop() {
        DeRegisterAIToHelper();
        aiActive = false;
        ThisChicken.isInCoop = true;
        Movement.OnAIDisable();
        AIManager.ChickenEnterCoop(this);
    }

    public void BeginExitCoop() {        
        // Ignores the assigned coop's collider so the chicken can walk out, and the loop below
        // sets the Sleep chance to -1 until BeginNight.
        Physics.IgnoreCollision(GetCoop()?.GetComponent<Collider>(), myCollider);
        Physics.IgnoreCollision(GetCoop()?.GetComponent<Collider>(), myCollider);

        for (int i = 0; i < myActions.myActions.Length; i++) {
            if (myActions.myActions[i].variables.name == "Sleep") {
                myActions.myActions[i].variables.chanceToHappen = -1;
                break;
            }
        }
        // OnDisable dropped these when the coop switched the chicken off, and Start does not run again.
        constructionHandler.OnConstruct += OnNewBuilding;
        constructionHandler.BuildingDeleted += BuildingDeleted;
        ChickenHandler.instance.OnHatch += OnHatch;
        aiActive = true;
        ThisChicken.isInCoop = false;
    }

    public Vector3 GetPointPosition() {
        // Vector3.zero when there is no point, the same value Update treats as an unusable point.
        if (currentPoint == null) { return Vector3.zero; }
        return currentPoint.thisInteractionPoint;
    }

    public Node GetNode(Vector3 pos) {
        return Grid.instance.NodeFromWorldPoint(pos);
    }

    /// <summary>
    /// Needs a buddy that is in Wander. It joins the buddy's group if it has one, or else starts a
    /// group with it; on failure the buddy is forgotten.
    /// </summary>
    public bool AssignGroup() {
        FindBuddy();

        if(!buddyChicken || buddyChicken.IsBusy()) { return false; }

        if (buddyChicken.MyGroup.HasGroup()) {
            //try to make a group if this chicken has no group and thier buddy has one, but they are not at limit
            if (GroupManagement.RequestJoinGroup(this, buddyChicken, 50)) {
                return true;
            }
            buddyChicken = null;
            return false;
        }
        else {
            //try to make group if neither has one
            if (GroupManagement.RequestStartGroup(this, buddyChicken, 50, true)) {
                return true;
            }
            buddyChicken = null;
            return false;
        }
    }

    public void TargetObject() {
        // Faces the target building's stored position; does nothing without a target.
        if (toGoTo != null) {
            Movement.TargetObject(toGoTo.thisBuilding.buildingPosition.Value());
        }
    }

    public void TargetObject(Vector3 point) {
        Movement.TargetObject(point);
    }

    public void TargetObject(GameObject obj) {
        Movement.TargetObject(obj.transform.position);
    }

    public void TargetBuddy() {
        Movement.TargetObject(buddyChicken.myTransform.position);
    }

    public void StopTargeting() {
        Movement.StopTargeting();
    }

    public void FindBuddy() {
        buddyChicken = AIManager.FindBuddy(this);
    }

    /// <summary>
    /// Succeeds only when the buddy accepts through WantsToTalk and a talk group of size 100 is
    /// started; HasAgreedToTalk is set before the group is requested.
    /// </summary>
    public bool FindBuddyToTalkTo() {
        FindBuddy();

        if (buddyChicken != null) {
            if (buddyChicken.WantsToTalk(this)) {
                HasAgreedToTalk = true;
                if (GroupManagement.RequestStartGroup(this, buddyChicken, 100, false)) {
                    return true;
                }
            }
            else {
                buddyChicken = null;
                return false;
            }
        }

        buddyChicken = null;
        return false;
    }

    public bool IsBusy() {
        // Any state other than Wander counts as busy, compared by instance.
        return (_myStateMachiene.CurrentState != Wander.instance);
    }

    public void ToggleSteeringBehaviour(string name, bool on) {
        Movement.ActivateSteeringBehaviour(name, on);
    }

    /// <summary>
    /// Without a buddy, only a leader acts, picking a new random wander target after arriving. With
    /// one, the target is 1 unit behind buddyChicken along the given buddy's facing.
    /// </summary>
    public void UpdateFollowPosition(ChickenAI buddy) {
        if (buddy == null) {
            if (MyGroup.isLeader) {
                if (AtWantedLocation()) {
                    Movement.MoveWanderTargetToRandomLocation();
                }
            }
            return;
        }
        Vector3 wantedPosition = Vector3.zero;

        float followDistance = 1f;

        wantedPosition = buddyChicken.myTransform.position;

        Movement.MoveWanderTargetToLocation(wantedPosition - (buddy.myTransform.forward * followDistance), false);
    }

    /// <summary>
    /// A kinematic leader resumes once its group reports all members present.
    /// </summary>
    void UpdateFollowForLeader() {
        if (Movement.myRigidbody.isKinematic) {
            if (MyGroup.CheckWeHaveAllAI()) {
                ResumeMovement();
            }
        }
    }

    /// <summary>
    /// A follower with no buddy gets one from the group and waits for the next call. The target is
    /// then 0.8 units short of the buddy along the line from this chicken. Example: a buddy 5 units
    /// ahead gives a target 4.2 units ahead.
    /// </summary>
    public void UpdateFollowPosition() {
        if (MyGroup.isLeader) {
            UpdateFollowForLeader();
            return;
        }

        if (buddyChicken == null) {
            AssignBuddyChickenFromGroup();
            return;
        }

        if (MyGroup.ThisAIsGroup() == null) { return; }

        int row = 0;
        int column = 0;
        Vector3 wantedPosition = Vector3.zero;

        wantedPosition = buddyChicken.myTransform.position;

        column = (int)Mathf.Ceil(MyGroup.ThisAIsGroup().info.inGroup.IndexOf(MyGroup) % 3);

        row = (int)Mathf.Ceil((MyGroup.ThisAIsGroup().info.inGroup.IndexOf(MyGroup) / 3));

        float followDistance = 0.8f;

        Vector3 gridSpace = new Vector3(column, 0, row);

        Vector3 towardsLeader = wantedPosition - myTransform.position;

        Movement.MoveWanderTargetToLocation(wantedPosition - (towardsLeader.normalized * followDistance), true);
    }

    public bool hasSpot;

    /// <summary>
    /// Until the buddy's body is kinematic, this heads for the buddy itself. After that it picks
    /// one spot on a ring 0.9 to 1 unit around the buddy by resampling the unit circle, and keeps
    /// it through hasSpot.
    /// </summary>
    public void ChooseTalkPos() {
        if (hasSpot || buddyChicken == null || !buddyChicken.Movement.myRigidbody.isKinematic) {
            if(!hasSpot && buddyChicken) {
                Movement.MoveWanderTargetToLocation(buddyChicken.myTransform.position, false);
            }
            return;
        }

        Vector2 randCircle = UnityEngine.Random.insideUnitCircle;

        while (randCircle.magnitude < 0.9f) {
            randCircle = UnityEngine.Random.insideUnitCircle;
        }

        Movement.MoveWanderTargetToLocation(buddyChicken.myTransform.position + new Vector3(randCircle.x, 0, randCircle.y), false);
        if(buddyChicken.Movement.myRigidbody.isKinematic) {
            hasSpot = true;
        }
    }
    float minTimeBetweenStumbles;
    private float lastStumbleCheck;

    public float stumbleChance = 10f;

    private bool lockMovement;

    float reactionTime = 0.1f;

    /// <summary>
    /// Flee: a random wander target, a new path, flapping, speed 2, force 6 and a 0.5 s ramp.
    /// StopFoxScare restores 1, 4 and 1.4 when the fox or pest trigger is left.
    /// </summary>
    private void FoxScareChicken() {
        Movement.MoveWanderTargetToRandomLocation();
        RequestPath();
        ResumeMovement();
        MyAnim.EnableAnimation("IsFlapping");
        Movement.Stats.currentSpeed = 2f;
        Movement.Stats.maxForce = 6f;
        Movement.Stats.timeToReachTargetSpeed = 0.5f;
    }

    private void StopFoxScare() {
        Movement.Stats.currentSpeed = 1f;
        Movement.Stats.maxForce = 4f;
        Movement.Stats.timeToReachTargetSpeed = 1.4f;
        MyAnim.DisableAnimation("IsFlapping");
    }

    public void LeaveGroup() {
        MyGroup.AbandonGroup();
    }

    public bool HasBuddy() {
        return buddyChicken != null;
    }

    public void SetBuddy(ChickenAI buddy) {
        buddyChicken = buddy;
    }

    //Try to stop chicken that is too busy talking from continueing
    public void ChangeTalk() {
        // Every call past the tenth asks for Wander; ToggleTalkAnimation resets the count.
        talkCount++;
        if (talkCount > 10) {
            ChangeState(Wander.instance);
        }
    }
    float lastResetCheck;
    float countResetTime = 3f;
    public bool WantsToTalk(ChickenAI requesting) {
        //checking to see if I and my buddy want to talk to one another while not already in a group
        if (MyGroup.ThisAIsGroup() != null && !MyGroup.ThisAIsGroup().canAllowMore) {
            return false;
        }

        // Earlier agreement on either side settles it.
        if ( HasAgreedToTalk || requesting.HasAgreedToTalk) {
            return true;
        }

        // Only a wandering chicken accepts a new talk.
        if (_myStateMachiene.CurrentState != Wander.instance) {
            return false;
        }

        if (requesting == this || buddyChicken == this) {
            Debug.Log("IM requesting to talk to myself");
        }
        // The chicken's own buddy is always accepted. Any other asker gets a 50% roll and becomes
        // the buddy on success, while a refusal clears the buddy.
        if (requesting == buddyChicken) {
            HasAgreedToTalk = true;
            return true;
        }

        if (DiceRoll(50)) {
            buddyChicken = requesting;
            HasAgreedToTalk = true;
            return true;
        }

        buddyChicken = null;
        return false;
    }

    private void AssignBuddyChickenFromGroup() {

        buddyChicken = MyGroup.GetBuddy();
    }

    #region triggers

    private void OnTriggerEnter(Collider other) {
        // Fox and pest triggers start fleeing; interaction and dance triggers are passed to the
        // current state.
        if (other.CompareTag("Pest")) {
            FoxScareChicken();
        }
        if (other.CompareTag("AIInteraction")) {
            _myStateMachiene.CurrentState.OnTrigger(this, other, true);
        }
        if(other.CompareTag("DanceCol")) {
            _myStateMachiene.CurrentState.OnTrigger(this, other, true);
        }

        if(other.CompareTag("Fox")) {
            FoxScareChicken();
        }
    }
    private void OnTriggerExit(Collider other) {
        if(_myStateMachiene == null) { return; }
        // Every exit reaches the current state, tagged or not, and a fox or pest exit ends the
        // flee speeds.
        _myStateMachiene.CurrentState?.OnTrigger(this, other, false);
        if (other.CompareTag("Fox") || other.CompareTag("Pest")) {
            StopFoxScare();
        }
    }
    #endregion
    public void EnableAnimation(string name) {
        MyAnim.EnableAnimation(name);
    }
    public void DisableAnimation(string name) {
        if (MyAnim) {
            MyAnim.DisableAnimation(name);
        }
    }

    /// <summary>
    /// Switches with no checks and no timestamp updates, so the timeout keeps counting from the
    /// previous change.
    /// </summary>
    public void ResetState(IState state) {
        _myStateMachiene.ChangeState(state);
    }

    public void StopStumble() {
        lockMovement = false;
        ResumeMovement();
        DisableAnimation("Stumble");
    }

    public bool IsTalking() {
        return talkHandler.talkInitialized;
    }

    public void ToggleTalkAnimation(bool on) {
        // Starting talk resets talkCount. A grouped chicken talks as leader only if it leads, and
        // a lone one always does.
        talkCount = 0;
        if (on) {
            if (MyGroup.myGroup != null) {
                talkHandler.InitializeTalk(MyGroup.isLeader);
            }
            else { talkHandler.InitializeTalk(true); }
            
        }
        else {
            talkHandler.StopTalk();
        }
    }

    #region Player Input

    public void Jump() {
        BeginFlyToTarget();
    }

    public void ChickieSelectedInMenu() {
        if(currentState == "Spawn" || currentState == "ExitCoop") { return; }
        ChangeState(ChickenSelectedInMenu.instance);
    }

    public void ChickieDeSelectedInMenu() {
        ChangeState(Wander.instance);
    }

    public void ChickenTappedInScreen(bool drag) {
        // In races, only the player's own chickens jump.
        if(racingChook) {
            if(ChickenRun.instance.playerChooks.Contains(this)) {
                Jump();
            }
            return;
        }

        // Taps are counted in windows that restart after countResetTime (3 s). The second tap in a
        // window stops the chicken, faces the main camera, locks movement and plays interaction
        // variant 0 or 1; StopInteraction undoes this.
        if(TimeOfDay.TotalTimeInSeconds - lastResetCheck > countResetTime) {
            count = 0;
            lastResetCheck = TimeOfDay.TotalTimeInSeconds;
        }

        if (currentState.Contains("Sleep")) { return; }

        count++;

        if (count == 2) {
            StopMovement();
            TargetObject(Camera.main.gameObject);
            lockMovement = true;
            MyAnim.SetAnimatorFloat("InteractionNum", UnityEngine.Random.Range(0, 2));
            MyAnim.EnableAnimation("Interaction");
        }
    }
    int count = 0;

    /// <summary>
    /// Resets lastCheck so the time spent facing the camera does not count as being stuck.
    /// </summary>
    public void StopInteraction() {
        lastCheck = TimeOfDay.TotalTimeInSeconds;
        MyAnim.DisableAnimation("Interaction");
        lockMovement = false;
        ResumeMovement();
        StopTargeting();
    }

    public void TapHead() {
        if (currentState != "ExitCoop") { return; }
    }

    public void TapFeet() {
        // Only in the menu selection state; toggles dancing, choosing variant 0 or 1.
        if (currentState != "SelectedInMenu") { return; }
        if(MyAnim.myAnimator.GetBool("Dance")) {
            MyAnim.DisableAnimation("Dance");
        }
        else {
            MyAnim.SetAnimatorFloat("DanceNum", UnityEngine.Random.Range(0, 2));
            MyAnim.EnableAnimation("Dance");
        }
    }

    public void TapBod() {
        // Only in the menu selection state; plays the body-tap animation with a Love emote 0.1 s
        // later.
        if (currentState != "SelectedInMenu") { return; }
        EnableAnimation("TapBod");
        PlayEmote(EmoteType.Love, 0.1f);
    }

    public void StopTapBod() {
        DisableAnimation("TapBod");
    }

    #endregion

    public void BeginSlide() {
        sliding = true;
    }
}
