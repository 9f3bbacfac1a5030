/*
 * Runs a farm-management scene. Each frame it reads touch or mouse input to pan, rotate and zoom
 * an orthographic Cinemachine camera rig, and to select buildings, pests and chickens. A
 * fixed-rate tick drains resource buildings, lays eggs and recomputes happiness. The Buildings
 * array is the shared model of placed buildings, where ID -1 marks an empty slot; the Calc methods
 * sum it into space, food, water, egg worth and happiness totals, and inScene holds the spawned
 * BuildingInScene objects that point back into it. Cash added or removed through AddCash and
 * RemoveCash animates on screen from the old total to the new one. LoadFromUserData restores a
 * save, applies capped offline egg laying and draining, instantiates the building prefabs and then
 * sets finishedLoading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene controller that owns the camera input state, the placed-building model and the farm-wide
/// resource totals that the UI and other handlers read.
/// </summary>
public class GameController : MonoBehaviour
{
    public Camera MainCamera;
    public Cinemachine.CinemachineVirtualCamera MainVirtualCamera;
    public Cinemachine.CinemachineVirtualCamera ConstructionVirtualCamera;
    public Cinemachine.CinemachineVirtualCamera TargetCamera;
    public Cinemachine.CinemachineVirtualCamera LegendaryCamera;
    public Transform CameraHolder;
    public GraphicRaycaster CanvasRaycaster;
    public ChickenHandler chickenHandler;
    public ConstructionHandler constructionHandler;
    public FarmBoundsHandler farmBoundsHandler;
    public TutorialHandler tutorialHandler;
    public AlertManager alertManager;
    public SaveLoadHandler saveLoadHandler;
    public MissionsHandler missionsHandler;
    public WeatherHandler weatherHandler;
    public ChickenMenu chickenMenu;
    /// <summary>
    /// Holds the legendary event type currently in effect; it is exposed for other components and
    /// is not read in this class.
    /// </summary>
    public ChickenLegendary.eventType currentEvent;

    public string TrainingCenterScene;

    [ListDrawerSettings(ShowIndexLabels = true)]
    public BuildingPrefab[] BuildingPrefabs;

    /// <summary>
    /// Set true only as the last steps of LoadFromUserData, after buildings are instantiated and
    /// the grid is updated.
    /// </summary>
    public bool finishedLoading;
    public LayerMask GroundMask;
    public LayerMask BuildingsMask;
    /// <summary>
    /// AnyMask is used for the first selection ray; ChickensMask is used for the follow-up chicken
    /// and pest rays.
    /// </summary>
    public LayerMask ChickensMask, AnyMask;

    public Material DefaultMaterial;
    public Material OutlineMaterial;

    public InfoRingHandler InfoRing;
    public ChickenInfoPopup ChickInfoPopup;
    public UIHandler uiHandler;

    public bool useTouchControls;

    /// <summary>
    /// The three unlock flags start false unless set in the inspector; Start sets them when the
    /// tutorial object is inactive, and otherwise the public Unlock methods set them.
    /// </summary>
    public bool panningUnlocked;
    public bool zoomingUnlocked;
    public bool rotatingUnlocked;

    /// <summary>
    /// isPanning, isRotating and isZooming report the current gesture; ZoomCameraMouse reads
    /// isPanning, and Update clears all three whenever it returns early.
    /// </summary>
    public bool isPanning;
    public bool isRotating;
    public bool isZooming;

    public float panSpeed;
    public float mouseZoomSpeed;
    public float mouseRotateSpeed;

    public float touchZoomSpeed;
    public float touchRotateSpeed;

    public float zoomLerpSpeed;
    public float mouseZoomLerpSpeed;

    /// <summary>
    /// ZoomLockCamera animates the lens from its current size to a target over zoomLockTime,
    /// advancing at zoomLockSpeed per second; while zoomLock is set, wheel zooming is ignored.
    /// </summary>
    public float zoomLockTime = 1f;
    public float zoomLockSpeed = 1f;
    public bool zoomLock;
    private float zoomLockPTime;
    private float zoomLockFromValue;
    private float zoomLockToValue;

    /// <summary>
    /// Stays true from the first two-finger frame until no finger (or three or more) is down, so
    /// the finger left after a pinch does not start panning.
    /// </summary>
    private bool wasZoomingLastFrame;
    private bool canPan;
    private bool doubleTapped;
    private bool dragging;
    /// <summary>
    /// Time of the last touch Began; a new Began within 0.35 seconds of it counts as a double tap.
    /// </summary>
    private float doubleTapTime;
    private float curTouchDist;
    private float lastTouchDist;
    /// <summary>
    /// Working orthographic size shared by pinch zoom and the zoom lock, so a pinch continues from
    /// where the lock left the lens.
    /// </summary>
    private float orthoSize;
    private float newTouchDistance;
    private float oldTouchDistance;
    private float touchOffset;
    Vector3 newTouchDirection;
    Vector3 oldTouchDirection;
    Vector3 touchDirectionOffset;
    private Vector3 initCameraRotation;
    private Vector3 toCameraRotation;
    private Vector3 camMovePos = new Vector3();

    public bool usingConstructionCam;
    public bool usingTargetCam;

    private float camAddAngle;
    private float camFinalAngle;

    /// <summary>
    /// Spawned building components; each one's thisBuilding refers to an entry of Buildings. Null
    /// entries are tolerated by some lookups.
    /// </summary>
    public List<BuildingInScene> inScene = new List<BuildingInScene>();

    GameObject TempBuilding;

    /// <summary>
    /// Records the ID of the last building tapped in SelectBuilding.
    /// </summary>
    private int TempID;
    public Animator BuildingContentAnimator;

    [ListDrawerSettings(ShowIndexLabels = true)]
    public Building[] BaseBuildings;
    [ListDrawerSettings(Expanded = false)]
    public Building[] Buildings;//This is the array of buildings in the scene
    //It adds and removes buildings using the building ID
    //When assigned as -1 it is empty and ignored
    //When assigned something else it draws it as those buildings
    public Building CurrentlyBuilding;
    /// <summary>
    /// Authoritative cash balance as a long; the value shown on screen is LerpedCash, which follows
    /// this over one second after each change.
    /// </summary>
    public long CurrentCash;
    public int CurrentIncome;

    public int TotalEggsSold;
    public int TotalMaxUpgrades;
    public int TotalPumpkinSmashScore = 0;
    public int LastPumpkinSmashScore = 0;
    public int Halloween_GhostsDestroyed = 0;

    /// <summary>
    /// LerpedCash moves from FromLerpedCash to ToLerpedCash in Update; once it reaches ToLerpedCash
    /// the animation stops updating the UI.
    /// </summary>
    private long LerpedCash;
    private long FromLerpedCash, ToLerpedCash; //if we are lerping our cash, this should be the same value, otherwise the current cash and lerped cash should be the same.
    private float LerpCashTimer;
    private string CashString; 

    System.Globalization.NumberFormatInfo numberFormatInfo;

    //The total number of chookens we can house
    public int MaxSpace; //total amount of space avaliable
    public int UsedSpace; //Just used space from only chickens
    public int AvaliableSpace; //minus used space by avaliable space
    //The amount of food avaliable to our chookens
    public int MaxFoodAvaliable;
    public int UsedFood;
    public int CurrentFoodAvaliable;
    //the amount of water avaliable to our chookens
    public int MaxWaterAvaliable;
    public int UsedWater;
    public int CurrentWaterAvaliable;

    //The amount of happiness avaliable by default before calculating additive values
    public int BaseHappiness = 0;
    //The amount of additive value towards our happiness
    public int CurrentHappinessAdditive = 0;
    //The amount towards the unhappiness
    public int CurrentUnhappiness = 0;
    //The amount additive to add to our overall happiness variable
    public int CurrentGlobalHappinessBuff;
    //The net value after the subtraction of the unhappiness from the happiness value
    public int CurrentOverallHappiness = 0;
     //The final multi applied to our income, depending on our happiness
    public float HappinessIncomeMulti = 1;
    //All happiness values between [-100, 100];
    float HappinessNormalized;
    //The value to make the bar fill amount go towards
    private float HappinessBarWantedFill;
    private float HappinessBarPrevFill;
    //The value to make the unhappiness bar go towards;
    private float UnhappinessBarWantedFill;
    private float UnhappinessBarPrevFill;
    //Time between now and the last time a happiness or unhappiness bar's value was change, used for lerping
    private float HappinessBarLerpTime;

    private float HappinessLerpValue;
    private float UnhappinessLerpValue;
    //The amount of buildings that are currently have all of it's resources drained
    public int EmptyResourceBuildings;

    public int TotalDays;


    /// <summary>
    /// Time.time at which the next tick is due; FixedUpdate compares against it and TickUpdate
    /// pushes it TickRate seconds ahead.
    /// </summary>
    private float TickTime;
    /// <summary>
    /// With the default 0.25 seconds there are at most four ticks per second, and each happens on a
    /// FixedUpdate step, not on an exact schedule.
    /// </summary>
    public float TickRate = 0.25f;

    public int LegendaryOfflineEarningCapEffect;
    public float LegendaryEggLaySpeedCapEffect;
    public int LegendaryHappinessCapEffect;
    public float LegendaryChookSpeedEffect;

    public float HappinessMultiplier = 1;
    public float EggWorth = 1;

    //This is to skip the conveyor belt animations for future hatches.
    public bool SkipHatchAnims;
    public bool SkipDeleteMessages;

    private bool BuildingsOnScreen;
    private int OnScreenHash;
    /// <summary>
    /// When set, the next SelectBuilding call only clears the flag and selects nothing, so one
    /// click is swallowed.
    /// </summary>
    public bool LockRaySelection;
    private Ray inputRay;
    private RaycastHit inputRayHit;

    PointerEventData UIEventData;
    /// <summary>
    /// Reused by RaycastCareForUI for every UI raycast; it is cleared before each cast.
    /// </summary>
    List<RaycastResult> UIRaycastResult = new List<RaycastResult>();

    /// <summary>
    /// x is the smallest and y the largest orthographic size that zooming may reach.
    /// </summary>
    public Vector2 ZoomBounds;
    /// <summary>
    /// PanBoundsX and PanBoundsZ clamp the camera holder's local x and z, as min (x) and max (y)
    /// pairs.
    /// </summary>
    public Vector2 PanBoundsX;
    public Vector2 PanBoundsZ;
    private float toZoomValue;
    private RaycastHit zoomRayHit;
    private Vector3 zoomPos;
    private Vector3 zoomRayPos;
    private float _mouseScroll;
    private float _padScroll;
    
    private float scrollPanVal;

    /// <summary>
    /// Returns the mouse wheel axis when it is non-zero, and otherwise falls back to _padScroll.
    /// </summary>
    float scrollVal
    {
        get
        {
            _mouseScroll = Input.GetAxis("Mouse ScrollWheel");
            if (_mouseScroll != 0)
                return _mouseScroll;
            else
                return _padScroll;
        }
    }
    private Vector3 dragStartPos;
    Vector3 camTransformPos;
    public float dpiScale;
    public static GameController instance;
    public GameObject eventUIParent;
    public TextMeshProUGUI eventTitle;
    public TextMeshProUGUI eventDescription;
    public TextMeshProUGUI buttonText;
    private bool eventJustFinished;


    public InteractionHelperBase GateHelper;
    public AIInteractionPoint GateHelperPoint;
    public Toggle ShadowToggle, HatchSkipToggle, DeletionSkipToggle;
    public bool IsQuitting;
    // Start is called before the first frame update
    void Start()
    {
        // Touch controls are forced on here, overriding any inspector value, so the mouse branch
        // of Update runs only if another component sets this false later.
        useTouchControls = true;
        // A value of -1 leaves the frame rate to the platform default.
        Application.targetFrameRate = -1;
        instance = this;
        // Seeds the wheel-zoom target with the lens size the scene starts with.
        toZoomValue = MainVirtualCamera.m_Lens.OrthographicSize;

        // Fixes number formatting to en-US with no currency decimals, independent of the device
        // culture.
        numberFormatInfo = new CultureInfo("en-US", false).NumberFormat;
        numberFormatInfo.CurrencyDecimalDigits = 0;

        UIEventData = new PointerEventData(EventSystem.current);

        TickTime = 0;
        // Runs one tick immediately so drains, egg laying and happiness are evaluated before the
        // first FixedUpdate.
        TickUpdate();

        // Stops touches from also raising mouse events, which would otherwise feed the mouse
        // branch of Update a second time.
        Input.simulateMouseWithTouches = false;

        // Hashes the animator parameter name once so later lookups avoid string hashing.
        OnScreenHash = Animator.StringToHash("OnScreen");
        //set the initial orhto sizes all fancy
        orthoSize = MainVirtualCamera.m_Lens.OrthographicSize;
        // Both virtual cameras share one lens size, so switching between them does not jump the
        // zoom.
        ConstructionVirtualCamera.m_Lens.OrthographicSize = orthoSize;

        // Fills the space, food, water, egg worth and happiness totals and the UI before play
        // begins.
        CalcAllResources();

        // When the tutorial object is inactive all camera controls are unlocked at once; otherwise
        // they stay locked until UnlockRotating, UnlockPanning and UnlockZooming are called.
        if (!tutorialHandler.gameObject.activeSelf)
        {
            UnlockRotating();
            UnlockPanning();
            UnlockZooming();
        }

        // A missing HatchSkip key or any value other than 1 leaves hatch animations on.
        if (PlayerPrefs.HasKey("HatchSkip"))
        {
            if (PlayerPrefs.GetInt("HatchSkip") == 1)
            {
                SkipHatchAnims = true;
            }
            else
            {
                SkipHatchAnims = false;
            }
        }
        else
        {
            SkipHatchAnims = false;
        }

        // The DeleteSkip preference follows the same rule: only a stored 1 skips the delete
        // messages.
        if (PlayerPrefs.HasKey("DeleteSkip"))
        {
            if (PlayerPrefs.GetInt("DeleteSkip") == 1)
            {
                SkipDeleteMessages = true;
            }
            else
            {
                SkipDeleteMessages = false;
            }
        }
        else
        {
            SkipDeleteMessages = false;
        }

        // With no ShadowsOn key the current QualitySettings shadow distance is left untouched; a
        // stored 1 gives 200 and anything else gives 0.
        if (PlayerPrefs.HasKey("ShadowsOn"))
        {
            if (PlayerPrefs.GetInt("ShadowsOn") == 1)
            {
                QualitySettings.shadowDistance = 200;
            }
            else
            {
                QualitySettings.shadowDistance = 0;
            }
        }
        
        // The option toggles show the saved options.
        ShadowToggle.SetIsOnWithoutNotify(PlayerPrefs.GetInt("ShadowsOn") == 1);
        // SetIsOnWithoutNotify updates the toggles without firing their handlers, so loading does
        // not write the preferences back.
        HatchSkipToggle.SetIsOnWithoutNotify(SkipHatchAnims);
        DeletionSkipToggle.SetIsOnWithoutNotify(SkipDeleteMessages);
    }

    /// <summary>
    /// Subscribes to the pumpkin attack's end so the farm name field becomes editable again;
    /// PumpkinAttackEvent.instance has to exist before this object is enabled.
    /// </summary>
    void OnEnable()
    {
        PumpkinAttackEvent.instance.EventEnded += EnableFarmName;
    }

    void OnDisable()
    {
        // Unsubscribes the same handler so the event does not keep calling into a disabled
        // controller.
        PumpkinAttackEvent.instance.EventEnded -= EnableFarmName;
    }

    /// <summary>
    /// Runs the cash and happiness animations and the zoom lock every frame, then returns early
    /// while construction or a target camera owns the input, and otherwise handles touch or mouse
    /// gestures.
    /// </summary>
    void Update()
    {
        // In mouse mode releasing the left button re-arms panning for the next press.
        if (!useTouchControls && Input.GetMouseButtonUp(0))
            canPan = true;

        // Update turns the cash lerp into a one-second animation: Mathf.Lerp clamps its t to 1, so
        // LerpedCash reaches ToLerpedCash once LerpCashTimer has gathered a second of deltaTime.
        if (LerpedCash != ToLerpedCash) //If our lerped cash and target lerped cash amount aint be the same then we still haven't finished lerping
        {
            LerpCashTimer += Time.deltaTime;
            // For example, from 1,000 to 2,000 with LerpCashTimer at 0.25, Lerp gives 1,250 and
            // the UI shows "$1,250".
            LerpedCash = (long)(System.Math.Round(Mathf.Lerp(FromLerpedCash, ToLerpedCash, LerpCashTimer))); //lerp the cash from the original cash of this action to the final cash value
            CashString = FormatNumber(LerpedCash);
            uiHandler.UpdateCashUI(CashString);
        }


        #region HappinessLerp

        // The bar for the current sign of happiness leads the animation; the opposite bar is eased
        // toward its target of zero using the same timer, so both finish together.
        if (CurrentOverallHappiness > 0)
        {
            // The happiness bar animates only while its fill differs from the target, and
            // HappinessBarLerpTime goes back to 0 each time CalcHappiness sets new targets.
            if (uiHandler.HappinessBar.fillAmount != HappinessBarWantedFill)
            {
                HappinessBarLerpTime += Time.deltaTime;
                HappinessLerpValue = Mathf.Lerp(HappinessBarPrevFill, HappinessBarWantedFill, HappinessBarLerpTime);
                uiHandler.UpdateHappinessUI(HappinessLerpValue);

                if (uiHandler.UnhappinessBar.fillAmount != 0)
                {
                    UnhappinessLerpValue = Mathf.Lerp(UnhappinessBarPrevFill, UnhappinessBarWantedFill, HappinessBarLerpTime);
                    uiHandler.UpdateUnhappinessUI(UnhappinessLerpValue);
                }
            }
        }
        else
        {
            // Zero or negative happiness drives the unhappiness bar instead, and drains the
            // happiness bar if it still shows any fill.
            if (uiHandler.UnhappinessBar.fillAmount != UnhappinessBarWantedFill)
            {
                HappinessBarLerpTime += Time.deltaTime;
                UnhappinessLerpValue = Mathf.Lerp(UnhappinessBarPrevFill, UnhappinessBarWantedFill, HappinessBarLerpTime);
                uiHandler.UpdateUnhappinessUI(UnhappinessLerpValue);

                if (uiHandler.HappinessBar.fillAmount != 0)
                {
                    HappinessLerpValue = Mathf.Lerp(HappinessBarPrevFill, HappinessBarWantedFill, HappinessBarLerpTime);
                    uiHandler.UpdateHappinessUI(HappinessLerpValue);
                }
            }
        }

        #endregion

        #region Zoom Lock
        // Runs the zoom lock started by ZoomLockCamera. When zoomLockPTime reaches zoomLockTime
        // the lock is released, but the lerp on this frame still applies.
        if (zoomLock)
        {
            if (zoomLockPTime < zoomLockTime)
                zoomLockPTime += Time.deltaTime * zoomLockSpeed;

            else
                zoomLock = false;

            // With zoomLockTime 1 and zoomLockSpeed 2, the lens goes from its start size to the
            // target in half a second; Lerp clamps the progress at 1.
            MainVirtualCamera.m_Lens.OrthographicSize = Mathf.Lerp(zoomLockFromValue, zoomLockToValue, zoomLockPTime);
            ConstructionVirtualCamera.m_Lens.OrthographicSize = Mathf.Lerp(zoomLockFromValue, zoomLockToValue, zoomLockPTime);
            // Copies the locked size back into orthoSize so a later pinch starts from the new
            // size.
            orthoSize = MainVirtualCamera.m_Lens.OrthographicSize;
        }

        #endregion

        // While a building is grabbed or rotated, or a target camera is active, every gesture flag
        // is cleared and input stops here; the animations above still run.
        if(constructionHandler.GrabbedObject || constructionHandler.GrabbedObjectFromButton || constructionHandler.Rotating || usingTargetCam)
        {
            canPan = false;
            isPanning = false; isRotating = false; isZooming = false;
            return;
        }

        // An open shop panel showing building buttons also blocks camera input, unless
        // construction is in progress.
        if ((uiHandler.ShopPanelOpen && !constructionHandler.IsConstructing && uiHandler.ShopPanelVariables.CurrentShopPanel.type == ShopPanelAssociation.UIShopType.BuildingButton))
        {
            canPan = false;
            isPanning = false; isRotating = false; isZooming = false;
            return;
        }

        if (useTouchControls)
        {
            #region Single Touch

            // Exactly one finger handles selection, panning and double-tap rotation.
            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    //We set to true if the time stamp from this touch began phase is within the grace period
                    if (Time.time < doubleTapTime + 0.35f)
                        doubleTapped = true;
                    else
                        doubleTapped = false;

                    doubleTapTime = Time.time;

                    // The ray is stored in inputRay because SelectBuilding, SelectChicken and
                    // SelectPest reuse it instead of casting their own.
                    inputRay = MainCamera.ScreenPointToRay(touch.position);
                    // A touch that begins over UI, or over nothing in AnyMask, disables panning
                    // until the next touch begins.
                    if (RaycastCareForUI(inputRay, 1000f, AnyMask.value, out inputRayHit, touch.position))
                    {
                        dragStartPos = touch.position;
                        SelectBuilding(dragStartPos);
                        canPan = true;
                    }
                    else
                        canPan = false;
                }

                // Skipped while wasZoomingLastFrame is set, so lifting one finger of a pinch does
                // not turn into a pan.
                if (canPan && !wasZoomingLastFrame)
                {
                    // A drag that began as a double tap rotates the rig for its whole length
                    // instead of panning it.
                    if (doubleTapped) //Rotate the camera
                    {
                        RotateCamera(touch);
                        isPanning = false;
                    }
                    else
                    {
                        isRotating = false;
                        isPanning = true;
                        PanCamera(touch.position);
                    }
                    
                }
                    
            }

            #endregion

            #region Double Touch

            else if (Input.touchCount == 2)
            {
                // A second finger cancels double-tap rotation.
                doubleTapped = false;
                Touch touch1 = Input.GetTouch(0);
                Touch touch2 = Input.GetTouch(1);

                //Check if the connect from both the touches is similar, if they are more than 80% similar the pos towards neg, then we can zoom the camera
                if (zoomingUnlocked)
                {
                    wasZoomingLastFrame = true;

                    //Higher dot product = more similar
                    curTouchDist = Vector2.Distance(touch1.position, touch2.position);
                    // A new pinch starts from its own distance, not where the last one ended.
                    if (touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began)
                        lastTouchDist = curTouchDist;

                    // The dot product of the normalized finger deltas is -1 when the fingers move
                    // in exactly opposite directions and 1 when they move together.
                    float dotProduct = Vector2.Dot(touch1.deltaPosition.normalized, touch2.deltaPosition.normalized); //Assigned touch 0 and 1 respectively


                    #region Touch Zoom

                    // Only fingers moving roughly opposite each other (a dot product of -0.8 or
                    // less) count as a pinch, so a two-finger drag in one direction does not zoom.
                    if(dotProduct <= -0.8)
                    {
                        isZooming = true;

                        if (curTouchDist > lastTouchDist)
                        {
                            // Fingers spreading apart shrink the lens, which zooms in. For
                            // example, deltas (5,0) and (-5,0) are 10 pixels apart; with
                            // touchZoomSpeed 2 the size drops by 10 × 2 / 10 = 2.
                            orthoSize -= ((Vector2.Distance(touch1.deltaPosition, touch2.deltaPosition) * touchZoomSpeed) / 10);
                        }
                        else
                        {
                            orthoSize += ((Vector2.Distance(touch1.deltaPosition, touch2.deltaPosition) * touchZoomSpeed) / 10);
                        }

                        // Each frame's distance becomes the reference for the next, so direction
                        // is judged frame by frame.
                        lastTouchDist = curTouchDist;
                    }
                    else
                    {
                        isZooming = false;
                    }

                    #endregion

                    // The clamp and the lens write run on every two-finger frame, even if this
                    // frame did not zoom.
                    orthoSize = Mathf.Clamp(orthoSize, ZoomBounds.x, ZoomBounds.y);
                    MainVirtualCamera.m_Lens.OrthographicSize = orthoSize;
                    ConstructionVirtualCamera.m_Lens.OrthographicSize = orthoSize;
                    }

            }
            else
            {
                // No touch, or three or more, resets the gesture state, which ends the after-pinch
                // pan block.
                isZooming = false;
                doubleTapped = false;
                wasZoomingLastFrame = false;
            }


            #endregion

        }
        else
        {
            #region Mouse

            // A left click selects under the cursor and arms panning only if the ray hits
            // something in AnyMask without UI in the way.
            if (Input.GetMouseButtonDown(0))
            {
                inputRay = MainCamera.ScreenPointToRay(Input.mousePosition);
                if (RaycastCareForUI(inputRay, 1000f, AnyMask.value, out inputRayHit, Input.mousePosition))
                {
                    dragStartPos = Input.mousePosition;
                    SelectBuilding(dragStartPos);
                    canPan = true;
                }
                else
                    canPan = false;
            }

            if (canPan)
            {
                //Pan
                if (Input.GetMouseButton(0))
                {
                    isPanning = true;
                    PanCamera(Input.mousePosition);
                }
                else
                {
                    isPanning = false;
                }

                //Rotate
                if (Input.GetMouseButton(1))
                {
                    // Right-drag turns the camera holder about the world y axis by the horizontal
                    // mouse movement times mouseRotateSpeed; like panning, it needs the left click
                    // to have armed canPan.
                    if(rotatingUnlocked)
                    {
                        isRotating = true;
                        toCameraRotation = CameraHolder.eulerAngles;
                        toCameraRotation.y += Input.GetAxis("Mouse X") * mouseRotateSpeed;
                        CameraHolder.rotation = Quaternion.Euler(toCameraRotation);
                    }
                }
                else
                {
                    isRotating = false;
                }
            }
            //Zoom mouse
            ZoomCamera(scrollVal, mouseZoomSpeed);

            if (zoomingUnlocked)
            {
                // isZooming is updated only while zooming is unlocked, so it keeps its previous
                // value while zoom is locked.
                if(Mathf.Abs(scrollVal) > 0f)
                {
                    isZooming = true;
                }
                else
                {
                    isZooming = false;
                }
            }

            #endregion
        }

    }

    void FixedUpdate()
    {
        // Ticks are driven from FixedUpdate, but their timing comes from Time.time against
        // TickTime.
        if (Time.time >= TickTime)
        {
            TickUpdate();
        }
    }

    public void TickUpdate()
    {
        // Rebuilt from scratch each tick; CalcHappiness below adds 5 unhappiness per building
        // counted here.
        EmptyResourceBuildings = 0;

        for (int i = 0; i < Buildings.Length; i++)
        {
            // ID -1 marks an empty slot in Buildings.
            if (Buildings[i].ID == -1)
                continue;

            if (Buildings[i].ShouldUpdate)
            {
                if (Buildings[i].DoesDrain())
                {
                    // During the tutorial draining buildings are neither drained nor counted as
                    // empty.
                    if (tutorialHandler.InTutorial)
                        continue;

                    Buildings[i].UpdateDrains();
                    if (Buildings[i].CompletelyDrained())
                    {
                        EmptyResourceBuildings++;
                    }
                }
            }
        }

        //This can stay in tick update. IT takes care of printing eggs
        chickenHandler.LayEggs();
        //Also happiness can stay as well, it calculates any extra happiness and assigns it
        CalcHappiness();

        // The next tick is scheduled from the current time, so a late tick pushes all later ones
        // back too.
        TickTime = Time.time + TickRate;
    }

    /// <summary>
    /// Sells a coop's stored eggs. It clears the coop's egg storage, pays Amount × EggWorth
    /// rounded, adds the eggs to the lifetime count and returns the cash paid. For example, 10 eggs
    /// at EggWorth 2.5 pay 25.
    /// </summary>
    public int SellEggs(int Amount, int CoopID)
    {
        Buildings[CoopID].ResetUsedAmount(Building.GiveType.EggStorage);
        CurrentIncome = Mathf.RoundToInt((float)Amount * EggWorth );
        // AddCash sets these values again itself, so the cash animation runs from the pre-sale
        // balance either way.
        FromLerpedCash = CurrentCash;
        LerpCashTimer = 0;
        AddCash(CurrentIncome);
        TotalEggsSold += Amount;

        // Lifetime eggs sold is reported to the Steam stat after every sale.
        SteamAchievementHelper.Instance.SetStat("EGGS_SOLD", TotalEggsSold);

        return CurrentIncome;
    }

    /// <summary>
    /// Formats cash with a "$" prefix. Below a million it shows full digit grouping; from a million
    /// up it keeps three significant digits and adds an M, B, T or Qd suffix.
    /// </summary>
    public static string FormatNumber(long num)
    {
        // For example, 999,999 gives "$999,999".
        if (num < 1000000) // 1 mil
            return $"${num:#,0}";

        // scale down the number to nearest whole significant digits and save the difference to apply later.
        // ex: 123,456,789 => 123,000,000
        long significantDiff = (long)System.Math.Pow(10, (int)System.Math.Max(0, System.Math.Log10(num) - 2));
        // Integer division then multiplication truncates rather than rounds. For example,
        // 1,234,567 gives Log10 6.09, minus 2 gives 4, so the step is 10,000 and the value becomes
        // 1,230,000, shown as "$1.23M".
        num = (num / significantDiff) * significantDiff;

        // The "0.##" format drops trailing zeros, so 2,000,000,000 shows "$2B" and
        // 1,500,000,000,000 shows "$1.5T".
        if (num >= 1000000000000000) // 1 quadrillion
        {
            return $"${(num / 1E+15):0.##}Qd";
        }

        if (num >= 1000000000000) // 1 trillion
        {
            return $"${(num / 1E+12):0.##}T";
        }

        if (num >= 1000000000) // 1 billion
        {
            return $"${(num / 1E+9):0.##}B";

        }

        if (num >= 1000000) // 1 million
        {
            return $"${(num / 1E+6):0.##}M";
        }

        // fallback, will not occure but need to have a return value.
        return $"${num:#,0}";
    }

    /// <summary>
    /// Suffix formatting without the "$" and without truncation first, so "0.##" rounds. For
    /// example, 1,500,000 gives "1.5M", and values under a million get "n0" grouping such as
    /// "12,345".
    /// </summary>
    public static string FormatNumberNoCash(long num)
    {
        if (num >= 1000000000000000) // 1 quadrillion
        {
            return (num / 1E+15).ToString("0.##") + "Qd";
        }

        if (num >= 1000000000000) // 1 trillion
        {
            return (num / 1E+12).ToString("0.##") + "T";
        }

        if (num >= 1000000000) // 1 billion
        {
            return (num / 1E+9).ToString("0.##") + "B";

        }

        if (num >= 1000000) // 1 million
        {
            return (num / 1E+6).ToString("0.##") + "M";
        }

        return $"{num:n0}";
    }

    /// <summary>
    /// Casts against the canvas first and treats any UI element under UIPos as a blocker. It
    /// returns true only when no UI is hit and the physics ray hits a collider in mask; in every
    /// other case rayHit is left as a default RaycastHit.
    /// </summary>
    public bool RaycastCareForUI(Ray theRay, float maxDistance, LayerMask mask, out RaycastHit rayHit, Vector3 UIPos)
    {
        UIEventData.position = UIPos;
        UIRaycastResult.Clear();
        CanvasRaycaster.Raycast(UIEventData, UIRaycastResult);

        RaycastHit newHit; newHit = new RaycastHit();

        // Any UI hit returns false without a physics cast, so clicks on panels never reach the
        // world.
        if (UIRaycastResult.Count > 0)
        {
            rayHit = newHit;
            //Then there must be a UI in the way!
            return false;
        }
        else
        {
            if (Physics.Raycast(theRay, out newHit, 1000f, mask.value))
            {

                rayHit = newHit;
                return true;
            }
            else
            {
                rayHit = newHit;
                return false;
            }
        }
    }

    public void CalcCurrentIncome()
    {
    }

    /// <summary>
    /// Rebuilds the four passive legendary totals by zeroing them and summing the effects of every
    /// unlocked legendary chicken whose effect is passive; legendaries that are only available add
    /// nothing.
    /// </summary>
    public void CalcLegendaryEffects()
    {
        LegendaryEggLaySpeedCapEffect = 0;
        LegendaryChookSpeedEffect = 0;
        LegendaryHappinessCapEffect = 0;
        LegendaryOfflineEarningCapEffect = 0;

        for (int i = 0; i < chickenHandler.LegendaryChooks.Length; i++)
        {
            // A legendary that is neither available nor unlocked is skipped, and so is one that is
            // available but still locked.
            if (!chickenHandler.LegendaryChooks[i].IsAvailable && !chickenHandler.LegendaryChooks[i].Unlocked)
                continue;
            else if (chickenHandler.LegendaryChooks[i].Unlocked)
            {
                if (!chickenHandler.LegendaryChooks[i].LegendEffect.Passive)
                    continue;

                switch (chickenHandler.LegendaryChooks[i].LegendEffect.EffectType)
                {
                    case ChickenLegendary.legendEffect.effectType.ChookSpeed:
                        LegendaryChookSpeedEffect += chickenHandler.LegendaryChooks[i].LegendEffect.EffectAmount;
                        break;
                    case ChickenLegendary.legendEffect.effectType.LaySpeedCap:
                        LegendaryEggLaySpeedCapEffect += chickenHandler.LegendaryChooks[i].LegendEffect.EffectAmount;
                        break;
                    case ChickenLegendary.legendEffect.effectType.HappinessCap:
                        LegendaryHappinessCapEffect += (int)chickenHandler.LegendaryChooks[i].LegendEffect.EffectAmount;
                        // Happiness is recomputed as soon as a cap effect is added, so the new cap
                        // applies without waiting for the next tick.
                        CalcHappiness();
                        break;
                    case ChickenLegendary.legendEffect.effectType.OfflineEarningCap:
                        LegendaryOfflineEarningCapEffect += (int)chickenHandler.LegendaryChooks[i].LegendEffect.EffectAmount;
                        break;
                    case ChickenLegendary.legendEffect.effectType.BuildingUnlock:
                        // This continue leaves the switch and moves on to the next legendary when
                        // the building is already unlocked.
                        if (BaseBuildings[chickenHandler.LegendaryChooks[i].LegendEffect.BuildingToUnlockID].Unlocked)
                            continue;
                        UnlockBuilding(chickenHandler.LegendaryChooks[i].LegendEffect.BuildingToUnlockID);
                        break;

                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Counts normal, rare and golden chickens as used space and sums the space given by every
    /// occupied slot; incubating eggs also reserve space.
    /// </summary>
    public void CalcSpace()
    {
        UsedSpace = chickenHandler.ChickenAmountNormal + chickenHandler.ChickenAmountRare + chickenHandler.ChickenAmountGolden; //Normal Chooks
        MaxSpace = 0;

        for (int i = 0; i < Buildings.Length; i++)
        {
            if (Buildings[i].ID == -1)
                continue;
            if (Buildings[i].Gives == null)
                continue;

            if (Buildings[i].DoesGive(Building.GiveType.Space))
            {
                MaxSpace += Buildings[i].GiveAmountOf(Building.GiveType.Space);
            }
        }

        // For example, coops giving 40 space with 30 chickens and 4 incubating eggs leave 6.
        AvaliableSpace = (MaxSpace - UsedSpace) - chickenHandler.currentIncubatingEggs;
        uiHandler.UpdateSpaceUI(AvaliableSpace);
        // Legendary chickens are added to the displayed chicken count but take no space in
        // UsedSpace.
        uiHandler.UpdateChickensUI(UsedSpace + chickenHandler.ChickenAmountLegendary);
    }

    /// <summary>
    /// Calculate happiness works slightly differently to other resource values
    ///
    /// The base unhappiness is the chicken count, scaled by 1 + 0.45 / (farm level + 1).
    /// Buildings, chickens and legendary chickens then add to the happiness or unhappiness.
    /// </summary>
    public void CalcHappiness()
    {
        //Reset
        CurrentHappinessAdditive = 0;
        //base unhappiness is the total amount of chookens
        float UnhappinessBase = UsedSpace;

        // The scaling falls as the farm grows. For example, 10 chickens at farm level 2 give 10 ×
        // (1 + 0.45 / 3) = 11.5, floored to 11 unhappiness.
        float unhappinessNotRounded = UnhappinessBase * (1f + (0.45f / (farmBoundsHandler.CurrentFarmLevel + 1)));
        int finalUnhappinessGive = Mathf.FloorToInt(unhappinessNotRounded);

        CurrentUnhappiness = finalUnhappinessGive;
        //Add 5 to unhappiness for the amount of resource buildings we have in our farm not being filled
        CurrentUnhappiness += EmptyResourceBuildings * 5;



        for (int i = 0; i < Buildings.Length; i++)
        {
            if (Buildings[i].ID == -1)
                continue;
            if (Buildings[i].Gives == null)
                continue;
            if (Buildings[i].DoesGive(Building.GiveType.Happiness))
            {
                int amount = Buildings[i].GiveAmountOf(Building.GiveType.Happiness);
                // Positive building amounts go to happiness. Negative amounts are subtracted from
                // unhappiness, which adds their size, so -3 adds 3 unhappiness.
                if (amount > 0)
                    CurrentHappinessAdditive += Buildings[i].GiveAmountOf(Building.GiveType.Happiness);
                else if (amount < 0)
                    CurrentUnhappiness -= Buildings[i].GiveAmountOf(Building.GiveType.Happiness);
            }
        }

        //This multiplier is temproary and is increase by things like Events
        CurrentHappinessAdditive = Mathf.RoundToInt(CurrentHappinessAdditive * HappinessMultiplier);

        // Assigned chickens apply their HappinessAffector the same way: negative values raise
        // unhappiness and positive ones raise happiness.
        for (int i = 0; i < chickenHandler.Chickens.Length; i++)
        {
            if (chickenHandler.Chickens[i].isAssigned)
            {
                if (chickenHandler.Chickens[i].HappinessAffector < 0)
                    CurrentUnhappiness -= chickenHandler.Chickens[i].HappinessAffector;
                else if (chickenHandler.Chickens[i].HappinessAffector > 0)
                    CurrentHappinessAdditive += chickenHandler.Chickens[i].HappinessAffector;
            }
        }

        // Only unlocked legendary chickens contribute; ones that are merely available are skipped.
        for (int i = 0; i < chickenHandler.LegendaryChooks.Length; i++)
        {
            if (!chickenHandler.LegendaryChooks[i].IsAvailable && !chickenHandler.LegendaryChooks[i].Unlocked)
                continue;
            else if (chickenHandler.LegendaryChooks[i].Unlocked)
            {
                if (chickenHandler.LegendaryChooks[i].HappinessAffector < 0)
                    CurrentUnhappiness -= chickenHandler.LegendaryChooks[i].HappinessAffector;
                else if (chickenHandler.LegendaryChooks[i].HappinessAffector > 0)
                    CurrentHappinessAdditive += chickenHandler.LegendaryChooks[i].HappinessAffector;
            }
        }

        //The base happiness cannot exceed 100 current legendary chicken effect bonus
        CurrentOverallHappiness = BaseHappiness + CurrentHappinessAdditive - CurrentUnhappiness;

        // The cap of 100 plus the legendary cap effect is applied before and after adding the
        // global buff. For example, with no cap effect, 120 is capped to 100, a buff of 10 makes
        // it 110, and it is capped again to 100. No lower bound is applied.
        CurrentOverallHappiness = Mathf.Min((100 + LegendaryHappinessCapEffect), CurrentOverallHappiness);
        CurrentOverallHappiness += CurrentGlobalHappinessBuff;
        CurrentOverallHappiness = Mathf.Min((100 + LegendaryHappinessCapEffect), CurrentOverallHappiness);

        //Base is 1, In order to get 300% you need 20 points of happiness => current is 1 + (CurrentOverallHappiness / 10) : 1 + (20/10) = 1 + 2 = 3
        float overallHappiness = CurrentOverallHappiness;

        // Each point of happiness is worth 10% income. For example, 20 gives 3, -15 gives -0.5
        // which clamps to 0.1, and 100 gives 11 which clamps to 10.
        HappinessIncomeMulti = 1 + ((overallHappiness) / 10);
        HappinessIncomeMulti = Mathf.Clamp(HappinessIncomeMulti, 0.1f, 10f);


        // The stat sent to Steam never exceeds 100, even when the legendary cap allows more.
        int HappinessToScale = CurrentOverallHappiness;
        if (HappinessToScale > 100)
            HappinessToScale = 100;
        SteamAchievementHelper.Instance.SetStat("HAPPINESS", HappinessToScale);

        // The halfway progress popup for the happiness achievement appears once, when happiness is
        // exactly 50; the PlayerPrefs flag stops it from repeating.
        if (CurrentOverallHappiness == 50 && SteamAchievementHelper.Instance)
        {
            if (!PlayerPrefs.HasKey("ACHIEVEMENT_100_HAPPINESS_PROGRESS"))
                PlayerPrefs.SetInt("ACHIEVEMENT_100_HAPPINESS_PROGRESS", 0);

            if (PlayerPrefs.GetInt("ACHIEVEMENT_100_HAPPINESS_PROGRESS") == 0)
            {
                SteamAchievementHelper.Instance.ShowAchievementProgress("ACHIEVEMENT_100_HAPPINESS", 50, 100);
                PlayerPrefs.SetInt("ACHIEVEMENT_100_HAPPINESS_PROGRESS", 1);
            }
                
        }

        // The bar targets are set as a share of the current cap. For example, 50 happiness with no
        // cap effect targets a 0.5 fill and an empty unhappiness bar, and the lerp timer restarts
        // from the bars' current fills.
        if(CurrentOverallHappiness > 0)
        {
            HappinessNormalized = overallHappiness / (100 + LegendaryHappinessCapEffect);
            UnhappinessBarWantedFill = 0;
            UnhappinessBarPrevFill = uiHandler.UnhappinessBar.fillAmount;
            HappinessBarWantedFill = HappinessNormalized;
            HappinessBarPrevFill = uiHandler.HappinessBar.fillAmount;
            HappinessBarLerpTime = 0;
        }
        else
        {
            HappinessNormalized = Mathf.Abs(overallHappiness) / (100 + LegendaryHappinessCapEffect);
            HappinessBarWantedFill = 0;
            HappinessBarPrevFill = uiHandler.HappinessBar.fillAmount;
            UnhappinessBarWantedFill = HappinessNormalized;
            UnhappinessBarPrevFill = uiHandler.UnhappinessBar.fillAmount;
            HappinessBarLerpTime = 0;
        }

        //Then we update the egg lay rate from the happiness amount
        chickenHandler.CalculateEggLaySpeed();
    }

    /// <summary>
    /// We need to add the overall quality of each chicken, the quality of the feeder and the egg quality of the distributor
    /// </summary>
    public void CalcEggWorth()
    {
        //We normalise the value, so in case it's less than one it's fine (we don't have any quality ratings that are negative)
        float currEggWorth = 1f;
        // Egg worth starts at 1 and adds the EggQuality of every assigned chicken, unlocked
        // legendary and occupied egg-quality building. For example, two chickens at 0.5 and a
        // building giving 1 make 1 + 0.5 + 0.5 + 1 = 3.
        for (int i = 0; i < chickenHandler.Chickens.Length; i++)
        {
            if (chickenHandler.Chickens[i].isAssigned)
                currEggWorth += chickenHandler.Chickens[i].EggQuality;
        }

        // Legendary chickens use the same filter as in CalcHappiness: only unlocked ones count.
        for (int i = 0; i < chickenHandler.LegendaryChooks.Length; i++)
        {
            if (!chickenHandler.LegendaryChooks[i].IsAvailable && !chickenHandler.LegendaryChooks[i].Unlocked)
                continue;
            else if (chickenHandler.LegendaryChooks[i].Unlocked)
            {
                currEggWorth += chickenHandler.LegendaryChooks[i].EggQuality;
            }
        }

        for (int i = 0; i < Buildings.Length; i++)
        {
            if (Buildings[i].ID == -1)
                continue;
            if (Buildings[i].DoesGive(Building.GiveType.EggQuality))
            {
                // Egg quality is summed through the float amount, unlike space, food and water,
                // which use whole amounts.
                currEggWorth += Buildings[i].GiveAmountOfFloat(Building.GiveType.EggQuality);
            }
        }
        EggWorth = currEggWorth;
    }


    /// <summary>
    /// Recomputes food capacity from occupied buildings and food use from assigned chickens; eggs
    /// in incubation also reserve food.
    /// </summary>
    public void CalcFood()
    {
        MaxFoodAvaliable = 0;

        //Calc max food
        for (int i = 0; i < Buildings.Length; i++)
        {
            if (Buildings[i].ID == -1)
                continue;
            if (Buildings[i].Gives == null)
                continue;
            if (Buildings[i].DoesGive(Building.GiveType.Food))
            {
                MaxFoodAvaliable += Buildings[i].GiveAmountOf(Building.GiveType.Food);
            }
        }
        UsedFood = 0;
        //Calc used food
        for (int i = 0; i < chickenHandler.Chickens.Length; i++)
        {
            if (chickenHandler.Chickens[i].isAssigned)
            {
                UsedFood += chickenHandler.Chickens[i].FoodNeeded;
            }
        }
        // For example, 50 food given, 35 needed by chickens and 5 for incubating eggs leaves 10;
        // the result can go negative.
        CurrentFoodAvaliable = MaxFoodAvaliable - UsedFood - chickenHandler.currentIncubatingFoodNeed;
        uiHandler.UpdateFoodUI(CurrentFoodAvaliable);
    }

    /// <summary>
    /// Water is computed the same way as food, with its own building give type and the incubating
    /// eggs' water need.
    /// </summary>
    public void CalcWater()
    {
        MaxWaterAvaliable = 0;
        //Calc max water
        for (int i = 0; i < Buildings.Length; i++)
        {
            if (Buildings[i].ID == -1)
                continue;
            if (Buildings[i].Gives == null)
                continue;
            if (Buildings[i].DoesGive(Building.GiveType.Water))
            {
                MaxWaterAvaliable += Buildings[i].GiveAmountOf(Building.GiveType.Water);
            }
        }

        UsedWater = 0;
        //Calc used water
        for (int i = 0; i < chickenHandler.Chickens.Length; i++)
        {
            if (chickenHandler.Chickens[i].isAssigned)
            {
                UsedWater += chickenHandler.Chickens[i].WaterNeeded;
            }
        }

        CurrentWaterAvaliable = MaxWaterAvaliable - UsedWater - chickenHandler.currentIncubatingWaterNeeded;
        uiHandler.UpdateWaterUI(CurrentWaterAvaliable);
    }

    /// <summary>
    /// Space runs first because CalcHappiness reads the UsedSpace it sets; happiness then updates
    /// the egg lay speed through the chicken handler.
    /// </summary>
    public void CalcAllResources()
    {
        CalcSpace();
        CalcEggWorth();
        CalcFood();
        CalcWater();
        CalcHappiness();
        CalcCurrentIncome();
        uiHandler.UpdateFarmInfoStats();

        // The Steam stat is the sum of spare space, food and water, so a negative total in one
        // reduces the others.
        SteamAchievementHelper.Instance.SetStat("SPARE_RESOURCES", AvaliableSpace + CurrentFoodAvaliable + CurrentWaterAvaliable);
    }

    /// <summary>
    /// Moves the camera holder by the screen distance dragged since the previous call and stores
    /// the new position as the next start, so every frame applies only the new movement.
    /// </summary>
    private void PanCamera(Vector3 newPanPos)
    {
        if (!panningUnlocked)
            return;

        //Get the pixel size and diff
        Vector3 newPanPosition = MainCamera.ScreenToViewportPoint(dragStartPos - newPanPos);
        // Viewport x becomes world x and viewport y becomes world z; the holder's height is never
        // changed here.
        camMovePos.x = newPanPosition.x;
        camMovePos.y = 0;
        camMovePos.z = newPanPosition.y;

        Vector3 final;
        final = new Vector3();
        // Passes the viewport delta to TriTools.TriToolHub.CreateVector3 with the XZ plane and the
        // main virtual camera object, and uses the x and z of the result.
        TriTools.TriToolHub.CreateVector3(camMovePos.x, camMovePos.z, 1, TriTools.TriToolHub.AxisPlane.XZ, MainVirtualCamera.gameObject, out final);


        camTransformPos = CameraHolder.transform.localPosition;
        // Scaling by half the lens size keeps a drag's ground distance in step with the zoom: at
        // size 20 the same drag moves twice as far as at size 10.
        camTransformPos.x += final.x * panSpeed * (MainVirtualCamera.m_Lens.OrthographicSize/2);
        camTransformPos.z += final.z * panSpeed * (MainVirtualCamera.m_Lens.OrthographicSize/2);
        // The holder is clamped to the pan bounds on each axis after moving.
        camTransformPos.x = Mathf.Clamp(camTransformPos.x, PanBoundsX.x, PanBoundsX.y);
        camTransformPos.z = Mathf.Clamp(camTransformPos.z, PanBoundsZ.x, PanBoundsZ.y);
        CameraHolder.transform.localPosition = camTransformPos;
        dragStartPos = newPanPos;
    }

    /// <summary>
    /// Applies a wheel or pad offset to both virtual camera lenses, clamped to ZoomBounds. It does
    /// nothing when zoom is locked or not unlocked, when the offset is zero, or when a panel other
    /// than the shop is open.
    /// </summary>
    private void ZoomCamera(float offset, float speed)
    {
        if (!zoomingUnlocked)
            return;

        if (offset == 0)
            return;

        if (zoomLock)
            return;

        if (uiHandler.AnyPanelOpen && !uiHandler.ShopPanelOpen)
            return;

        if (uiHandler.ShopPanelOpen)
        {
            // With the shop open, scrolling over the left third of the screen is ignored. For
            // example, on a 1920-pixel-wide screen that is any x below about 634.
            if (Input.mousePosition.x / Screen.width < 0.33f)
                return;
        }

        // A positive offset shrinks the lens and zooms in. For example, size 10, offset 0.1 and
        // speed 20 give 8 before clamping.
        float toZoomValue = Mathf.Clamp((MainVirtualCamera.m_Lens.OrthographicSize - offset * speed), ZoomBounds.x, ZoomBounds.y);

        if (useTouchControls)
        {
            // The touch path moves only part of the way each frame, by Time.deltaTime ×
            // mouseZoomLerpSpeed; the other path applies the clamped value at once.
            float smoothedZoomValue = Mathf.Lerp(MainVirtualCamera.m_Lens.OrthographicSize, toZoomValue, Time.deltaTime * mouseZoomLerpSpeed);

            MainVirtualCamera.m_Lens.OrthographicSize = smoothedZoomValue;
            ConstructionVirtualCamera.m_Lens.OrthographicSize = smoothedZoomValue;
        }
        else
        {
            MainVirtualCamera.m_Lens.OrthographicSize = toZoomValue;
            ConstructionVirtualCamera.m_Lens.OrthographicSize = toZoomValue;
        }
    }

    /// <summary>
    /// Zooms toward the ground point under the cursor by moving the camera holder, as well as
    /// changing the lens size toward the toZoomValue field.
    /// </summary>
    private void ZoomCameraMouse()
    {
        if (!zoomingUnlocked)
            return;

        if (zoomLock)
            return;

        if (uiHandler.AnyPanelOpen)
            return;

        if (scrollVal != 0)
        {
            toZoomValue -= scrollVal * mouseZoomSpeed;
            toZoomValue = Mathf.Clamp(toZoomValue, ZoomBounds.x, ZoomBounds.y);
            // The holder is moved only while not panning and while the target is strictly inside
            // ZoomBounds, so scrolling at a limit does not slide the view.
            if (!isPanning && toZoomValue > ZoomBounds.x && toZoomValue < ZoomBounds.y)
            {
                if (Physics.Raycast(MainCamera.ScreenPointToRay(Input.mousePosition), out zoomRayHit, 1000f, GroundMask, QueryTriggerInteraction.Ignore))
                {
                    // The move fraction is inversely proportional to the current size. For
                    // example, size 10, scroll 0.1 and speed 20 give (1/10) × 2 = 0.2, so the
                    // holder moves 20% of the way toward the hit point.
                    float toZoomAmount = (1.0f / MainVirtualCamera.m_Lens.OrthographicSize) * (scrollVal * mouseZoomSpeed);

                    zoomPos = CameraHolder.transform.localPosition;
                    zoomRayPos = zoomRayHit.point;
                    zoomRayPos.x = Mathf.Clamp(zoomRayPos.x, PanBoundsX.x, PanBoundsX.y);
                    zoomRayPos.z = Mathf.Clamp(zoomRayPos.z, PanBoundsZ.x, PanBoundsZ.y);

                    zoomRayPos.y = 0;
                    zoomPos += (zoomRayHit.point - zoomPos) * toZoomAmount;
                    // Height is zeroed after the move so the holder stays on the ground plane.
                    zoomPos.y = 0;
                    CameraHolder.transform.localPosition = zoomPos;
                }
            }
        }
        // The lens is written even when nothing was scrolled, which snaps it to toZoomValue.
        MainVirtualCamera.m_Lens.OrthographicSize = toZoomValue;
        ConstructionVirtualCamera.m_Lens.OrthographicSize = toZoomValue;
    }

    /// <summary>
    /// Starts a timed zoom from the current lens size to toZoom; Update runs it, and it blocks
    /// wheel zoom until it ends.
    /// </summary>
    public void ZoomLockCamera(float toZoom)
    {
        zoomLockToValue = toZoom;
        zoomLockFromValue = MainVirtualCamera.m_Lens.OrthographicSize;
        zoomLockPTime = 0;
        zoomLock = true;
    }

    /// <summary>
    /// Rotates the rig about world y by the finger's horizontal movement this frame times
    /// touchRotateSpeed; it does nothing until rotation is unlocked.
    /// </summary>
    private void RotateCamera(Touch theTouch)
    {
        if (!rotatingUnlocked)
            return;

        isRotating = true;
        float rotationX = theTouch.deltaPosition.x;
        toCameraRotation = CameraHolder.eulerAngles;
        toCameraRotation.y += rotationX * touchRotateSpeed;

        CameraHolder.rotation = Quaternion.Euler(toCameraRotation);
    }

    /// <summary>
    /// Swaps priorities 10 and 9 between the main and construction virtual cameras; the Cinemachine
    /// brain shows the higher one. It does nothing while a target camera is active.
    /// </summary>
    public void ToggleConstructionCamera()
    {
        if (usingTargetCam)
            return;

        if (usingConstructionCam)
        {
            MainVirtualCamera.m_Priority = 10;
            ConstructionVirtualCamera.m_Priority = 9;
            usingConstructionCam = false;
        }
        else if (!usingConstructionCam)
        {
            MainVirtualCamera.m_Priority = 9;
            ConstructionVirtualCamera.m_Priority = 10;
            usingConstructionCam = true;
        }
    }

    /// <summary>
    /// Like the toggle, but requests a specific camera and returns without change if it is already
    /// live.
    /// </summary>
    public void SwitchConstructionCamera(bool ToConstructionCamera)
    {
        if (usingTargetCam)
            return;

        if (ToConstructionCamera)
        {
            if (usingConstructionCam)
                return;

            MainVirtualCamera.m_Priority = 9;
            ConstructionVirtualCamera.m_Priority = 10;
            usingConstructionCam = true;
        }
        else if (!ToConstructionCamera)
        {
            if (!usingConstructionCam)
                return;

            MainVirtualCamera.m_Priority = 10;
            ConstructionVirtualCamera.m_Priority = 9;
            usingConstructionCam = false;
        }
    }

    /// <summary>
    /// Priority 12 puts the target camera above the main and construction cameras (10 and 9), and 8
    /// puts it below, so the previous camera takes over again.
    /// </summary>
    public void ToggleTargetCamera(Transform target)
    {
        usingTargetCam = !usingTargetCam;

        if (usingTargetCam)
        {
            TargetCamera.m_Follow = target;
            TargetCamera.m_Priority = 12;
        }
        else
        {
            TargetCamera.m_Priority = 8;
            TargetCamera.m_Follow = null;
        }
    }

    /// <summary>
    /// Does nothing when the requested state is already set; otherwise it follows or releases
    /// target as ToggleTargetCamera does.
    /// </summary>
    public void SwitchTargetCamera(bool toTargetCam, Transform target)
    {
        if (usingTargetCam == toTargetCam)
            return;

        usingTargetCam = toTargetCam;

        if(usingTargetCam)
        {
            TargetCamera.m_Follow = target;
            TargetCamera.m_Priority = 12;
        }
        else
        {
            TargetCamera.m_Priority = 8;
            TargetCamera.m_Follow = null;
        }
    }

    /// <summary>
    /// Shows the legendary arrival: opens the legend UI, places the legendary camera at position
    /// looking at target and raises its priority. WaitForLegendary closes it after waitTime by
    /// calling back with false.
    /// </summary>
    public void SwitchLegendaryCamera(bool toLegendaryCam, Transform target, Vector3 position, float waitTime, ChickenAI ai)
    {
        // The coroutine later calls this with a null ai, so currentEntering has to survive from
        // the opening call until the closing one.
        usingTargetCam = toLegendaryCam;
        // Only a non-null ai replaces currentEntering, so the closing call with null still reaches
        // the chicken that entered.
        if (ai)
            currentEntering = ai;

        if(usingTargetCam)
        {
            missionsHandler.LegendUIObject.SetActive(true);
            missionsHandler.LegendUIAnimator.SetTrigger("Open");
            LegendaryCamera.transform.position = position;
            LegendaryCamera.m_LookAt = target;
            LegendaryCamera.m_Priority = 12;
            // The close is scheduled here, so each opening call leads to one close after its own
            // wait.
            StartCoroutine(WaitForLegendary(waitTime));
        }
        else
        {
            missionsHandler.LegendUIObject.SetActive(false);
            LegendaryCamera.m_Priority = 8;
            LegendaryCamera.m_LookAt = null;
            // The closing branch needs currentEntering to be set; it lets the chicken change
            // state, sends it to Wander and clears the reference.
            currentEntering.canChangeState = true;
            currentEntering.ChangeState(Wander.instance);
            currentEntering = null;

        }
    }

    /// <summary>
    /// Waits waitTime seconds, then closes the legendary camera.
    /// </summary>
    public IEnumerator WaitForLegendary(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        SwitchLegendaryCamera(false, null, Vector3.zero, 0, null);
    }

    public void UnlockPanning()
    {
        panningUnlocked = true;
    }

    public void UnlockZooming()
    {
        zoomingUnlocked = true;
    }

    public void UnlockRotating()
    {
        rotatingUnlocked = true;
    }

    /// <summary>
    /// Handles a press on the world. It returns early while the shop is open, while one click is
    /// being swallowed, during a pumpkin attack or while a chicken is being rehomed. Otherwise a
    /// pest hit wins over a building hit, and anything else falls through to chicken selection.
    /// </summary>
    private void SelectBuilding(Vector3 UIVector)
    {

        if (uiHandler.ShopPanelOpen)
            return;

        if (LockRaySelection)
        {
            LockRaySelection = false;
            return;
        }

        if (PumpkinAttackEvent.instance.IsActive())
            return;

        if (chickenMenu.RehomingChicken)
            return;

        // Casts inputRay again with the press position, so it needs the caller to have set
        // inputRay for this frame.
        if (RaycastCareForUI(inputRay, 1000f, AnyMask.value, out inputRayHit, UIVector))
        {
            //a pest's selection overrides buildings
            if (inputRayHit.collider.GetComponent<Pest>())
            {
                // Hitting a pest also closes the building ring, its upgrade panel and the chicken
                // popup.
                SelectPest(UIVector);
                InfoRing.HideRing();
                if(InfoRing.UpgradeInterface.isOpen)
                {
                    InfoRing.UpgradeInterface.HidePanel();
                }
                if (ChickInfoPopup.ShowingInfoPopup)
                    ChickInfoPopup.HidePopup();
            }

            else if (inputRayHit.collider.GetComponent<BuildingInScene>())
            {
                //Select the thing.
                BuildingInScene building = inputRayHit.collider.GetComponent<BuildingInScene>();
                // Selecting a building shows its ring and refreshes the upgrade panel if it is
                // already open, so the panel follows the new building.
                InfoRing.AssignBuildingAsSelected(building);
                InfoRing.ShowRing();
                if (uiHandler.infoRing.UpgradeInterface.isOpen)
                {
                    uiHandler.infoRing.UpgradeInterface.UpdateUpgradeInfo(InfoRing.SelectedBuilding);
                }
                TempID = building.thisBuilding.ID;
                if (ChickInfoPopup.ShowingInfoPopup)
                    ChickInfoPopup.HidePopup();
            }
            else
            {
                // The ring closes only when the hit point is more than 1 unit from the current
                // ring target, so a press right beside the selection keeps it.
                if(InfoRing.CurrentTarget && Vector3.Distance(inputRayHit.point, InfoRing.CurrentTarget.position) > 1)
                {
                    InfoRing.HideRing();
                    if (InfoRing.UpgradeInterface.isOpen)
                    {
                        InfoRing.UpgradeInterface.HidePanel();
                    }
                }

                SelectChicken(UIVector);
            }
        }
        else
        {
            //We click no where check if we have clicked a chicken
            SelectChicken(UIVector);
        }
    }

    //Unlocking means that we can buy it in the shop, this is when the shop slot in the farm is bought. In the shop, the player can buy these
    //The first step towards the player owning them is "Unlocking" them, this will make them avaliable in the shop
    //The second is buying them, wher ethe player can then take one from the shop and place them upon the farm
    //The last step is selecting them, this is when the have purchased them AND they want to upgrade 
    public void UnlockBuilding(int BuildingID)
    {
        // Unlocking makes the building buyable in the shop; it is a no-op if already unlocked and
        // otherwise resorts that category's shop panel.
        if (BaseBuildings[BuildingID].Unlocked)
            return;

        BaseBuildings[BuildingID].Unlocked = true;
        uiHandler.UpdateShopItemUnlockState(BaseBuildings[BuildingID]);
        uiHandler.SortShopPanel(BaseBuildings[BuildingID].Category);
    }

    //For now this is just exactly the same as unlocking just without the sort call.
    public void UnlockBuildingNoSort(int BuildingID)
    {
        // Has no already-unlocked check and does not sort, so callers that unlock many buildings
        // sort once afterwards, as FarmBoundsUpdate does.
        BaseBuildings[BuildingID].Unlocked = true;
        uiHandler.UpdateShopItemUnlockState(BaseBuildings[BuildingID]);
    }

    /// <summary>
    /// Hides the event prompt; if eventJustFinished is set it is cleared and no event starts,
    /// otherwise the global event manager starts one.
    /// </summary>
    public void BeginEvent()
    {
        eventUIParent.SetActive(false);
        if(eventJustFinished)
        {
            eventJustFinished = false;
            return;
        }
        GlobalEventManager.instance.StartEvent();
    }

    public void DisableFarmName(EventData data)
    {
        uiHandler.FarmNameInputField.interactable = false;
    }

    public void EnableFarmName(EventResults data)
    {
        // Subscribed to the pumpkin attack's EventEnded in OnEnable, so the farm name becomes
        // editable again when the attack ends.
        uiHandler.FarmNameInputField.interactable = true;
    }

    /// <summary>
    /// Casts inputRay against chickens only. A hit on a ChickenAI shows its popup and notifies the
    /// event manager; a ground hit far from the popup's target hides it, and UI in the way or no
    /// hit hides it too.
    /// </summary>
    private void SelectChicken(Vector3 uiVector)
    {
        if (RaycastCareForUI(inputRay, 1000f, ChickensMask.value, out inputRayHit, uiVector))
        {
            if (inputRayHit.collider.GetComponentInParent<ChickenAI>())
            {
                //Here we want to selecte a chicken and grab its data. THen we want to assign this data to the ChickenPopup
                ChickenAI ai = inputRayHit.collider.GetComponentInParent<ChickenAI>();
                // Racing chickens get no popup but still raise the selection event.
                if (!ai.racingChook)
                {
                    Chicken chook = ai.ThisChicken;
                    ChickInfoPopup.ShowPopup(inputRayHit.collider.transform, chook.Name, chook.Rarity);
                }
                GlobalEventManager.instance.ChickenSelected(ai);
            }
            else
            {
                // The hide distance grows with zoom. For example, at lens size 10 the popup stays
                // unless the hit is more than 6 units from its target.
                if(ChickInfoPopup.CurrentTarget && Vector3.Distance(inputRayHit.point, ChickInfoPopup.CurrentTarget.position) > MainVirtualCamera.m_Lens.OrthographicSize * 0.6f)
                {
                    ChickInfoPopup.HidePopup();
                }
            }
        }
        else
        {
            ChickInfoPopup.HidePopup();
        }
    }

    /// <summary>
    /// Casts inputRay against ChickensMask and calls OnHit(true) on the Pest component of whatever
    /// the ray hits.
    /// </summary>
    private void SelectPest(Vector3 uiVector)
    {
        if (RaycastCareForUI(inputRay, 1000f, ChickensMask.value, out inputRayHit, uiVector))
        {
            Pest selectedPest = inputRayHit.transform.GetComponent<Pest>();

            if(selectedPest)
            {
                selectedPest.OnHit(true);
            }
        }
    }

    /// <summary>
    /// Saves, tells the event manager, then loads the training scene after a 1.5 second wait;
    /// ToTrainingCenter saves and loads straight away.
    /// </summary>
    public void GoToTrainingCenter()
    {
        saveLoadHandler.Save();
        GlobalEventManager.instance.EnterTrainingCentre();
        StartCoroutine(WaitForSaveTrainingCenter());
    }

    /// <summary>
    /// Adds a round's score to the running total and keeps it as the latest score.
    /// </summary>
    public void AddPumpkinScoreToTotal(int _score)
    {
        TotalPumpkinSmashScore += _score;
        LastPumpkinSmashScore = _score;
    }

    public void GhostDestroyed()
    {
        Halloween_GhostsDestroyed++;
    }

    private IEnumerator WaitForSaveTrainingCenter()
    {
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene(TrainingCenterScene, LoadSceneMode.Single);
    }

    /// <summary>
    /// Returns the first occupied slot, in Buildings order, that gives space and still has free
    /// space, or null when every coop is full.
    /// </summary>
    public Building GrabEmptyCoop()
    {
        for (int i = 0; i < Buildings.Length; i++)
        {
            if (Buildings[i].ID == -1)
                continue;
            if (Buildings[i].DoesGive(Building.GiveType.Space)) //We find the first coop we can
            {
                if(Buildings[i].FreeAmountOf(Building.GiveType.Space) > 0)
                    return Buildings[i];
            }
        }
        Debug.Log("Couldnt find empty coop");
        return null;
    }

    /// <summary>
    /// Skips null entries of inScene and returns a new list each call, so callers may change it
    /// freely.
    /// </summary>
    public List<BuildingInScene> GrabAllBuildingsOfType(Building.GiveType GiveType)
    {
        List<BuildingInScene> buildings = new List<BuildingInScene>();
        for (int i = 0; i < inScene.Count; i++)
        {
            if (inScene[i] == null)
                continue;

            if (inScene[i].thisBuilding.DoesGive(GiveType))
            {
                buildings.Add(inScene[i]);
            }
        }

        return buildings;
    }

    /// <summary>
    /// Same filter as GrabAllBuildingsOfType, but leaves out buildings already completely filled
    /// for that type.
    /// </summary>
    public List<BuildingInScene> GrabAllBuildingsOfTypeNotFull(Building.GiveType GiveType)
    {
        List<BuildingInScene> buildings = new List<BuildingInScene>();

        for (int i = 0; i < inScene.Count; i++)
        {
            if (inScene[i] == null)
                continue;

            if(inScene[i].thisBuilding.DoesGive(GiveType) && !inScene[i].thisBuilding.CompletelyFilled(GiveType))
            {
                buildings.Add(inScene[i]);
            }
        }
        return buildings;
    }

    public void ToTrainingCenter()
    {
        saveLoadHandler.Save();
        SceneManager.LoadScene(TrainingCenterScene, LoadSceneMode.Single);
    }

    /// <summary>
    /// Records the old balance, applies the change and restarts the one-second display animation
    /// toward the new balance.
    /// </summary>
    public void AddCash(int amount)
    {
        FromLerpedCash = CurrentCash;
        CurrentCash += amount;
        SetLerpedCashToCash();
    }

    /// <summary>
    /// Does not check the balance, so CurrentCash can go negative; RefillBuilding checks the cost
    /// before calling it.
    /// </summary>
    public void RemoveCash(int amount)
    {
        FromLerpedCash = CurrentCash;
        CurrentCash -= amount;
        SetLerpedCashToCash();
    }

    /// <summary>
    /// Restores a save. It copies base building counts and slot data, restores totals and cash
    /// without animation, then loads the other handlers and the legendary effects and recomputes
    /// resources. Offline time is then applied to egg storage and draining buildings, after which
    /// prefabs are spawned for every valid slot and finishedLoading is set.
    /// </summary>
    public void LoadFromUserData(UserData data)
    {
        uiHandler.FarmNameInputField.text = data.iUser.farmName;
        uiHandler.FarmNameInputField.textComponent.text = data.iUser.farmName;


        // Indexes the saved base building data by BaseBuildings position, so the save must have at
        // least as many entries.
        for (int i = 0; i < BaseBuildings.Length; i++)
        {
            BaseBuildings[i].Amount = data.iUser.baseBuildingsData[i].Amount; //we use this to see how many of that base building was bought
            BaseBuildings[i].CalcBaseCurrCost();
        }

        //Then going back, the new building array of actual in view buildings is reassigned from the save data
        for (int i = 0; i < Buildings.Length; i++)
        {
            // A null slot gets a fresh Building, so later loops can read ID from every slot.
            if (Buildings[i] == null)
                Buildings[i] = new Building();
            // Slots past the save length keep whatever they already held.
            if (i < data.iUser.buildingsData.Length)
            {
                if (data.iUser.buildingsData[i].ID != -1)
                {
                    try
                    {
                        // Each saved slot is rebuilt against its base building template; a failure
                        // is logged and that slot keeps its previous contents.
                        Buildings[i].FromSave(data.iUser.buildingsData[i], BaseBuildings[data.iUser.buildingsData[i].BaseBuildingID]);
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log("Building " + i + " " + e);
                    }
                }
            }
        }

        CurrentCash = data.iUser.currentCashData;
        TotalEggsSold = data.iUser.totalEggsSold;
        TotalMaxUpgrades = data.iUser.totalMaxUpgrades;
        TotalDays = data.iUser.totalDays;
        TotalPumpkinSmashScore = data.iUser.totalPumpkinSmashScore;
        LastPumpkinSmashScore = data.iUser.lastPumpkinSmashScore;
        Halloween_GhostsDestroyed = data.iUser.halloween_GhostsDestroyed;

        // Setting LerpedCash and FromLerpedCash to the loaded balance as well means Update has
        // nothing to animate, so the loaded cash appears at once.
        SetLerpedCashToCash();
        LerpedCash = FromLerpedCash = CurrentCash;
        CashString = FormatNumber(CurrentCash);
        uiHandler.UpdateCashUI(CashString);

        // The farm level has to be in place before CalcAllResources, because the unhappiness
        // scaling and the offline cap read it.
        farmBoundsHandler.CurrentFarmLevel = data.iUser.farmBoundsLevel;
        farmBoundsHandler.UpdateFarmBounds(true);
        farmBoundsHandler.UpdateCurrentFarmLevelCost();
        SteamAchievementHelper.Instance.SetStat("FARM_LEVEL", farmBoundsHandler.CurrentFarmLevel);

        chickenHandler.LoadFromData(data);
        tutorialHandler.LoadFromUserData(data.iUser.tutorialSections);
        missionsHandler.LoadData(data);
        weatherHandler.LoadWeather(data.iUser.currentWeather, data.iUser.currentForecast);
        // Legendary effects are summed before resources are calculated so the happiness cap and
        // offline cap already include them.
        CalcLegendaryEffects();
        alertManager.LoadAlerts(data);
        CalcAllResources();

        if (saveLoadHandler.dateDifference.TotalSeconds > 0)
        {
            TimeSpan finalTime;
            // Offline time is capped at 3 hours plus the farm level plus the legendary offline
            // cap. For example, level 2 with a cap effect of 1 allows 6 hours, so 10 hours away
            // counts as 6.
            int amountInHours = 3 + farmBoundsHandler.CurrentFarmLevel;
            amountInHours += LegendaryOfflineEarningCapEffect;

            if ( saveLoadHandler.dateDifference.TotalHours >= amountInHours)
                finalTime = new TimeSpan(amountInHours, 0, 0);
            else
                finalTime = saveLoadHandler.dateDifference;

            List<Building> eggStorageBuildings = GrabAllEggStorage();
            int amount;
            // Eggs per chicken over the capped time. For example, 6 hours is 21,600 seconds, which
            // at a base lay time of 60 seconds gives 360.
            int TotalEggs = Mathf.RoundToInt((float)finalTime.TotalSeconds / chickenHandler.BaseEggLaySpeed);
            int TotalEggsLaid = 0;
            GiveClass currClass;
            for (int i = 0; i < eggStorageBuildings.Count; i++)
            {
                // A coop's haul is its chicken count times the per-chicken eggs, then limited by
                // its free egg storage.
                amount = eggStorageBuildings[i].UsedAmountOf(Building.GiveType.Space) * TotalEggs;
                currClass = eggStorageBuildings[i].GrabGiveClass(Building.GiveType.EggStorage);

                // A coop already full is set exactly to capacity and adds nothing. One that would
                // overflow adds only its free room. For example, capacity 100 with 80 stored and
                // 360 laid adds 20.
                if (currClass.UsedAmount >= eggStorageBuildings[i].GiveAmountOf(Building.GiveType.EggStorage))
                {
                    currClass.UsedAmount = eggStorageBuildings[i].GiveAmountOf(Building.GiveType.EggStorage);
                    amount = 0;
                }
                else if(currClass.UsedAmount + amount > eggStorageBuildings[i].GiveAmountOf(Building.GiveType.EggStorage))
                {
                    
                    amount = eggStorageBuildings[i].GiveAmountOf(Building.GiveType.EggStorage) - currClass.UsedAmount;
                    currClass.UsedAmount = eggStorageBuildings[i].GiveAmountOf(Building.GiveType.EggStorage);
                }
                else
                {
                    
                    currClass.UsedAmount = currClass.UsedAmount + amount;
                }

                TotalEggsLaid += amount;
            }

            // The message shows the full time away while stating the cap, and the egg count is
            // what actually fit into storage.
            alertManager.ActivateWarningAlertFromLoad("Offline Earnings!", "You were offline for " + uiHandler.FromTimeSpan(saveLoadHandler.dateDifference)
                + ", offline generation is capped at "+amountInHours+" hours. Your chickens layed " + FormatNumberNoCash(TotalEggsLaid) + " eggs in that time.");


            //Drain the resource buildings for the offline time
            eggStorageBuildings = GrabAllDrainingBuildings();
            for (int i = 0; i < eggStorageBuildings.Count; i++)
            {
                currClass = eggStorageBuildings[i].DrainingClass();
                // One unit drains per DrainTime seconds. For example, 21,600 seconds at a
                // DrainTime of 300 removes 72 units.
                int amountToRefill = Mathf.RoundToInt((float)finalTime.TotalSeconds / currClass.DrainTime);
                // Without a drone the amount stops at 1; with any drone on the farm it stops at a
                // third of capacity, so 30 capacity keeps 10.
                if(!FarmHasDrone()) //if we dont have a drone on our farm
                {
                    if (currClass.UsedAmount - amountToRefill < 1)
                        currClass.UsedAmount = 1;
                    else
                        currClass.UsedAmount = currClass.UsedAmount - amountToRefill;
                }
                else
                {
                    //Drone is in this farm, the resources never drop below a third
                    if (currClass.UsedAmount - amountToRefill < currClass.GiveAmount / 3)
                        currClass.UsedAmount = currClass.GiveAmount / 3;
                    else
                        currClass.UsedAmount = currClass.UsedAmount - amountToRefill;
                }
                
            }
        }

        //Then going back, the new building array of actual in view buildings is reassigned from the save data
        for (int i = 0; i < Buildings.Length; i++)
        {
            // Buildings are spawned only after the offline step, so each spawned object reflects
            // the updated slot data.
            if (Buildings[i].ID != -1)
            {
                //If the Buildings ID is not equal to negative one, that means it is filled and can be instantiated
                //The type is grabbed from the BaseBuildings so the shop keeps track of how much of each Building has been bought
                if (Buildings[i].buildingPosition == null)
                {
                    // A slot with no stored position or rotation cannot be placed, so it is
                    // emptied instead of spawned.
                    Buildings[i].ID = -1;
                    continue;
                }

                if (Buildings[i].buildingRotation == null)
                {
                    Buildings[i].ID = -1;
                    continue;
                }

                // The prefab comes from the slot's PrefabPointID, which AssignBuildingValues sets
                // on the base buildings.
                TempBuilding = Instantiate(BuildingPrefabs[Buildings[i].PrefabPointID].DefaultPrefab,
                        Buildings[i].buildingPosition.Value(),
                        Quaternion.Euler(Buildings[i].buildingRotation.Value()));

                BuildingInScene TempSceneBuilding = TempBuilding.GetComponent<BuildingInScene>();
                TempSceneBuilding.thisBuilding = Buildings[i];
                // Levels start at 1 while model indices start at 0, hence the minus one.
                TempSceneBuilding.AssignModelToLevel(Buildings[i].CurrLevel - 1);
                inScene.Add(TempSceneBuilding);

                if(TempSceneBuilding.isIncubator)
                {
                    // An incubator holding an egg shows that egg's rarity model; IncEggID -1 means
                    // it holds none.
                    if (Buildings[i].IncEggID != -1)
                        TempSceneBuilding.ShowEgg(chickenHandler.IncubatingEggs[Buildings[i].IncEggID].EggRarity);
                }
            }
        }

        // The shop is refreshed after loading so costs, unlock states and order match the restored
        // counts.
        uiHandler.UpdateShopPanelButtonCosts();
        uiHandler.UpdateAllShopItemUnlockStates();
        uiHandler.SortAllShopPanels();

        // Applies unlocks gated by farm level and moves the gate helper, then rebuilds the grid
        // with the buildings now placed.
        FarmBoundsUpdate();
        Grid.instance.UpdateGrid();

        // finishedLoading turns true only after the buildings are spawned and the grid is built;
        // the interaction point checks and the collision checker start right after it.
        finishedLoading = true;
        InteractionPointManager.instance.BeginCheckingPoints();
        constructionHandler.interactionColChecker.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unlocks every base building whose required farm level has been reached, sorts all shop
    /// panels once and moves the gate helper to the new bounds.
    /// </summary>
    public void FarmBoundsUpdate()
    {
        // Assigns the static instance if Start has not done so yet.
        if (instance == null) instance = this;
        GateHelper.UpdateNextPoint(constructionHandler.interactionColChecker);

        for (int i = 0; i < BaseBuildings.Length; i++)
        {
            // Buildings with a required level of 0 are never unlocked by this loop.
            if (BaseBuildings[i].RequiredFarmLevel == 0)
                continue;
            if (farmBoundsHandler.CurrentFarmLevel >= BaseBuildings[i].RequiredFarmLevel)
            {
                UnlockBuildingNoSort(i);
            }
        }
        uiHandler.SortAllShopPanels();

        GateHelperPoint.OnUpdatePosition();
    }

    public void DebugAddCash()
    {
        // Adds 100,000 through AddCash, so the display animates like any other income.
        AddCash(100000);

    }

    public void DebugToggleShadows()
    {
        // Switches between 200 and 0; any other shadow distance is left as it is.
        if (QualitySettings.shadowDistance == 200)
            QualitySettings.shadowDistance = 0;
        else if (QualitySettings.shadowDistance == 0)
            QualitySettings.shadowDistance = 200;
    }

    /// <summary>
    /// Always use when changing current cash value! Otherwise cash lerp wont make any sense. (Bad when loading)
    /// </summary>
    public void SetLerpedCashToCash()
    {
        // Restarting the timer makes the animation run the full second from FromLerpedCash to the
        // new balance.
        ToLerpedCash = CurrentCash; LerpCashTimer = 0;
    }

    public Building GrabBaseBuilding(int fromID)
    {
        // Direct index into BaseBuildings, so fromID has to be in range.
        return BaseBuildings[fromID];
    }

    public Building GrabBaseBuilding(string fromName)
    {
        for (int i = 0; i < BaseBuildings.Length; i++)
        {
            // Matches by substring and returns the first hit in array order, so a short name can
            // match a longer one first.
            if (BaseBuildings[i].Name.Contains(fromName))
                return BaseBuildings[i];
        }
        return null;
    }

    public Building GrabBaseBuilding(Building.GiveType fromGiveType)
    {
        for (int i = 0; i < BaseBuildings.Length; i++)
        {
            // Returns the first base building in array order that gives the type, or null.
            if(BaseBuildings[i].DoesGive(fromGiveType))
                return BaseBuildings[i];
        }

        return null;
    }
    //method for grabbing all egg storage buildings
    public List<Building> GrabAllEggStorage()
    {
        // Occupied slots that give egg storage, in Buildings order; LoadFromUserData uses this for
        // offline laying.
        List<Building> EggStorages = new List<Building>();

        for (int i = 0; i < Buildings.Length; i++)
        {
            if (Buildings[i].ID == -1)
                continue;
            if (Buildings[i].DoesGive(Building.GiveType.EggStorage))
            {
                EggStorages.Add(Buildings[i]);
            }
        }

        return EggStorages;
    }

    //method for grabbing all buildings that have to be allowed to operate with the refill system
    public List<Building> GrabAllDrainingBuildings()
    {
        // Occupied slots whose buildings drain, used for the offline drain.
        List<Building> drainingBuildings = new List<Building>();

        for (int i = 0; i < Buildings.Length; i++)
        {
            if (Buildings[i].ID == -1)
                continue;
            if (Buildings[i].DoesDrain())
            {
                drainingBuildings.Add(Buildings[i]);
            }
        }

        return drainingBuildings;
    }

    public List<BuildingInScene> GrabAllDrainingBuildingsInScene()
    {
        List<BuildingInScene> drainingBuildings = new List<BuildingInScene>();

        for (int i = 0; i < inScene.Count; i++)
        {
            // Indexes Buildings by the spawned building's ID, so it needs that ID to equal the
            // building's slot index.
            if (Buildings[inScene[i].thisBuilding.ID].DoesDrain())
            {
                drainingBuildings.Add(inScene[i]);
            }
        }

        return drainingBuildings;
    }

    /// <summary>
    /// True if any occupied slot gives drones; LoadFromUserData uses it to pick the offline drain
    /// floor.
    /// </summary>
    public bool FarmHasDrone()
    {
        for (int i = 0; i < Buildings.Length; i++)
        {
            if (Buildings[i].ID == -1)
                continue;
            if (Buildings[i].DoesGive(Building.GiveType.Drones))
            {
                return true;
            }
        }
        
        return false;
    }

    public void UpgradeBuilding(Building toUpgrade)
    {
        // A building below its max level is charged its current level cost, levelled up, repriced
        // and shown with its new model, and the farm totals are recomputed. The model change goes
        // to the ring's selected building, so this is meant to be called on the selected one.
        if (toUpgrade.CurrLevel < toUpgrade.MaxLevel)
        {
            RemoveCash(toUpgrade.LevelCurrCost);
            toUpgrade.LevelUp();
            toUpgrade.CalcLevelCost();
            InfoRing.SelectedBuildingInScene.AssignModelToLevel(toUpgrade.CurrLevel - 1);
            CalcAllResources();
        }

        // The max-upgrade count rises whenever the building reports AtMaxLevel after this call,
        // and the halfway popup for the 100 max-level achievement shows when the count is exactly
        // 50.
        if(toUpgrade.AtMaxLevel)
        {
            TotalMaxUpgrades++;
            SteamAchievementHelper.Instance.SetStat("MAX_LEVEL_BUILDINGS", TotalMaxUpgrades);
            if(TotalMaxUpgrades < 100)
            {
                if(TotalMaxUpgrades == 50)
                {
                    SteamAchievementHelper.Instance.ShowAchievementProgress("ACHIEVEMENT_100_MAX_LEVEL", 50, 100);
                }
            }
        }
    }

    /// <summary>
    /// Charges the multiplier cost and raises the multiplier. An incubator holding an egg then
    /// recomputes the egg's hatch time from the count of chickens of the same rarity and the new
    /// multiplier.
    /// </summary>
    public void UpgradeBuildingMulti(Building toUpgrade)
    {
        RemoveCash(toUpgrade.Multiplier.MultiCurrCost);
        toUpgrade.IncreaseMulti();

        if (toUpgrade.IncEggID == -1)
            return;
        
        switch (chickenHandler.IncubatingEggs[toUpgrade.IncEggID].EggRarity)
        {
            case Chicken.ChickenRarity.Normal:
                chickenHandler.IncubatingEggs[toUpgrade.IncEggID].UpdateCalculatedHatchTime(chickenHandler.ChickenAmountNormal, toUpgrade.Multiplier.Multi);
                break;
            case Chicken.ChickenRarity.Rare:
                chickenHandler.IncubatingEggs[toUpgrade.IncEggID].UpdateCalculatedHatchTime(chickenHandler.ChickenAmountRare, toUpgrade.Multiplier.Multi);
                break;
            case Chicken.ChickenRarity.Golden:
                chickenHandler.IncubatingEggs[toUpgrade.IncEggID].UpdateCalculatedHatchTime(chickenHandler.ChickenAmountGolden, toUpgrade.Multiplier.Multi);
                break;
            default:
                break;
        }

    }
    //method for refilling exisiting buildings
    public bool RefillBuilding(Building toRefill)
    {
        // Refill cost is the missing units times the per-unit cost. For example, capacity 20 with
        // 5 left and a cost of 3 costs 45; it returns false and changes nothing when cash would go
        // below zero.
        GiveClass tempRefillClass = toRefill.DrainingClass();
        int refillCost = (tempRefillClass.GiveAmount - tempRefillClass.UsedAmount) * tempRefillClass.RefillCost;
        if (CurrentCash - refillCost >= 0)
        {
            toRefill.RefillUsedAmount(tempRefillClass.Type);
            RemoveCash(refillCost);
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Returns a random spawned building that gives the type, each with equal chance, or null when
    /// none does.
    /// </summary>
    public BuildingInScene GetBuildingOfType(Building.GiveType type)
    {
        List<BuildingInScene> inSceneBuildingsThatGiveType = new List<BuildingInScene>();
        for (int i = 0; i < inScene.Count; i++)
        {
            if (inScene[i].thisBuilding.DoesGive(type))
            {
                inSceneBuildingsThatGiveType.Add(inScene[i]);
            }
        }
        // Random.Range with int arguments excludes the upper bound, so the index is always inside
        // the list when it has items.
        int random = UnityEngine.Random.Range(0, inSceneBuildingsThatGiveType.Count);
        if (inSceneBuildingsThatGiveType.Count > 0)
            return inSceneBuildingsThatGiveType[random];

        else
            return null;
    }

    /// <summary>
    /// Chooses by AI interaction tag. Perchable buildings also count for Perch requests whatever
    /// their own tag.
    /// </summary>
    public BuildingInScene GetBuildingOfType(AIInteractionEnum typeTag)
    {
        List<BuildingInScene> inSceneBuildingsThatGiveType = new List<BuildingInScene>();
        for (int i = 0; i < inScene.Count; i++)
        {
            if (inScene[i].thisBuilding.aiHelperTyper == typeTag || (inScene[i].perchable && typeTag == AIInteractionEnum.Perch))
            {
                inSceneBuildingsThatGiveType.Add(inScene[i]);
            }
        }
        int random = UnityEngine.Random.Range(0, inSceneBuildingsThatGiveType.Count);
        if(inSceneBuildingsThatGiveType.Count > 0)
            return inSceneBuildingsThatGiveType[random];

        else
            return null;
    }

    /// <summary>
    /// Matches by reference, so it needs the same Building object held in Buildings, not a copy.
    /// </summary>
    public BuildingInScene GetBuildingInScene(Building building)
    {
        for (int i = 0; i < inScene.Count; i++)
        {
            if (inScene[i].thisBuilding == building)
            {
                return inScene[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Looks for a spawned space-giving building whose ID equals index, or returns null.
    /// </summary>
    public BuildingInScene GetCoop(int index)
    {
        for (int i = 0; i < inScene.Count; i++)
        {
            if (!inScene[i].thisBuilding.DoesGive(Building.GiveType.Space))
                continue;
            if (inScene[i].thisBuilding.ID == index)
            {
                return inScene[i];
            }
        }
        return null;
    }

    public Building[] GetAllBaseBuildingsOfCategory(Building.BCategory category)
    {
        List<Building> foundBuildings = new List<Building>();
        for (int i = 0; i < BaseBuildings.Length; i++)
        {
            if (BaseBuildings[i].Category == category)
                foundBuildings.Add(BaseBuildings[i]);
        }

        // Orders the category's base buildings by required farm level, lowest first; List.Sort
        // does not keep the order of equal levels.
        foundBuildings.Sort(delegate (Building x, Building y) {
            return x.RequiredFarmLevel.CompareTo(y.RequiredFarmLevel);
        });

        Building[] returnArray = new Building[foundBuildings.Count];
        for (int i = 0; i < foundBuildings.Count; i++)
        {
            returnArray[i] = foundBuildings[i];
        }

        return returnArray;
    }

    public Building[] GetAllInSceneBuildingsOfCategory(Building.BCategory category)
    {
        List<Building> foundBuildings = new List<Building>();
        // Returns only occupied, draining buildings of the category; non-draining ones are
        // skipped.
        for (int i = 0; i < Buildings.Length; i++)
        {
            if (Buildings[i].ID == -1)
                continue;
            if (Buildings[i].Category == category)
            {
                if (!Buildings[i].DoesDrain())
                    continue;

                foundBuildings.Add(Buildings[i]);
            }
        }

        Building[] returnArray = new Building[foundBuildings.Count];
        for (int i = 0; i < foundBuildings.Count; i++)
        {
            returnArray[i] = foundBuildings[i];
        }

        return returnArray;
    }

    #region Buttonneries

    /// <summary>
    /// Plays the click sound, stores the toggle state in ShadowsOn and sets the shadow distance to
    /// 200 or 0 to match; Start reads this key on the next launch.
    /// </summary>
    public void ToggleShadows()
    {
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
        if (!PlayerPrefs.HasKey("ShadowsOn"))
        {
            PlayerPrefs.SetInt("ShadowsOn", 0);
        }

        if (ShadowToggle.isOn)
        {
            PlayerPrefs.SetInt("ShadowsOn", 1);
            QualitySettings.shadowDistance = 200;
        }
        else
        {
            PlayerPrefs.SetInt("ShadowsOn", 0);
            QualitySettings.shadowDistance = 0;
        }
    }

    /// <summary>
    /// Saves the hatch-skip toggle as 1 or 0 and applies it immediately.
    /// </summary>
    public void ToggleHatchSkip()
    {
        if (HatchSkipToggle.isOn)
        {
            PlayerPrefs.SetInt("HatchSkip", 1);
            SkipHatchAnims = true;
        }
        else
        {
            PlayerPrefs.SetInt("HatchSkip", 0);
            SkipHatchAnims = false;
        }
    }

    /// <summary>
    /// Saves the delete-message toggle as 1 or 0 and applies it immediately.
    /// </summary>
    public void ToggleDeletionSkip()
    {
        if (DeletionSkipToggle.isOn)
        {
            PlayerPrefs.SetInt("DeleteSkip", 1);
            SkipDeleteMessages = true;
        }
        else
        {
            PlayerPrefs.SetInt("DeleteSkip", 0);
            SkipDeleteMessages = false;
        }
    }

    /// <summary>
    /// Marks the quit, disables the AI manager, saves and releases the Steam helper, then quits
    /// after half a second.
    /// </summary>
    public void ExitGame()
    {
        IsQuitting = true;
        AIManager.instance.OnDisable();
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
        saveLoadHandler.Save();
        SteamAchievementHelper.Instance.DisposeEverything();
        StartCoroutine(WaitForQuit());
    }

    #endregion

    /// <summary>
    /// The delay before quitting gives the click sound and the save half a second to finish.
    /// </summary>
    private IEnumerator WaitForQuit()
    {
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }

    /// <summary>
    /// Evaluates the Building Efficiency of a building
    /// 
    /// Goal: Determine the cost per game effect
    /// 
    /// The total cost up to the max level is divided by the game effect reached at the max level.
    /// </summary>
    float BuildingEfficiency(Building building, GiveClass gives)
    {
        //x = cost , y = game effect 
        //Step 1: Find the base effect, using the float amount when there is no whole amount
        float baseEffect;
        if (gives.GiveAmount == 0 && gives.FloatGiveAmount > 0)
        {
            baseEffect = gives.FloatGiveAmount;
            if (building.GiveMaxLevelBonus && building.MaxLevelBonus.Type == gives.Type)
                baseEffect += building.MaxLevelBonus.FloatGiveAmount;
        }
        else
        {
            baseEffect = gives.GiveAmount;
            if (building.GiveMaxLevelBonus && building.MaxLevelBonus.Type == gives.Type)
                baseEffect += building.MaxLevelBonus.GiveAmount;
        }

        //The amount it increases is
        float effectPerLevel = gives.LevelAmount;

        //So then to grab the final cost of the gives value, we are going to grab the maxlevel of the gives class
        float finalEffect;
        // A give class MaxLevel of 0 falls back to the building's MaxLevel. For example, base 10,
        // 2 per level and 5 levels give 10 + 2 × 4 = 18.
        if (gives.MaxLevel == 0)
            finalEffect = baseEffect + (effectPerLevel * (building.MaxLevel - 1));
        else
            finalEffect = baseEffect + (effectPerLevel * (gives.MaxLevel - 1));

        //Then we need to calculated the overall cost, this is easy, the building cost and the increase per level to maxed
        float CostBase = building.BaseCost;
        float CostIncreasePerLevel = building.LevelBaseCost;

        // For example, a level base cost of 50, an increaser of 1.5 and 5 levels give 50 × (1.5 ×
        // 4) = 300; added to a base cost of 100 that is 400, and 400 / 18 is about 22.2.
        float TotalCostIncrease = CostIncreasePerLevel * (building.LevelCostIncreaser * (building.MaxLevel - 1));

        float finalCost = CostBase + TotalCostIncrease;
        //Then the final calculation is final cost /final effect;
        return (finalCost / finalEffect);
    }

    /// <summary>
    /// In the editor, draws a black cube at the last clamped zoom ray point once one has been
    /// recorded.
    /// </summary>
    private void OnDrawGizmos()
    {
        if(zoomRayPos != Vector3.zero)
        {
            Gizmos.color = Color.black;
            Gizmos.DrawCube(zoomRayPos, Vector3.one);
        }

    }

    /// <summary>
    /// Inspector button that marks every slot in Buildings as empty.
    /// </summary>
    [Button()]
    void SetIDSToNeg1()
    {
        for (int i = 0; i < Buildings.Length; i++)
        {
            Buildings[i].ID = -1;
        }
    }

    /// <summary>
    /// Inspector button that sets the FirstPlay preference back to 0.
    /// </summary>
    [Button()]
    void ResetFirstPlay()
    {
        PlayerPrefs.SetInt("FirstPlay", 0);
    }

    /// <summary>
    /// Inspector button that fills each prefab's cached BuildingInScene, sets each base building's
    /// ID to its index and links it to the first prefab whose building name contains its name.
    /// </summary>
    [Button()]
    void AssignBuildingValues()
    {
        //Firstly assign all the components for prefab sanity checks
        for (int i = 0; i < BuildingPrefabs.Length; i++)
        {
            if (BuildingPrefabs[i].DefaultBuildingInScene == null)
                BuildingPrefabs[i].DefaultBuildingInScene = BuildingPrefabs[i].DefaultPrefab.GetComponent<BuildingInScene>();
        }


        int thisPrefabID;
        for (int i = 0; i < BaseBuildings.Length; i++)
        {
            BaseBuildings[i].ID = i;
            for (int j = 0; j < BuildingPrefabs.Length; j++)
            {
                // Containment matching can link a base building to a prefab of a longer name,
                // which the check below corrects.
                if (BuildingPrefabs[j].DefaultBuildingInScene.thisBuilding.Name.Contains(BaseBuildings[i].Name)) //We are looking for the correct prefab ID
                {
                    Debug.Log(BaseBuildings[i].Name + " is being assigned " + j + " as it's prefabID, this is the " + BuildingPrefabs[j].DefaultPrefab.name + " prefab!");
                    BaseBuildings[i].PrefabPointID = j;
                    break;
                }
            }
            thisPrefabID = BaseBuildings[i].PrefabPointID;
            for (int j = 0; j < BaseBuildings.Length; j++)
            {
                if (j == i)
                    continue;
                // When two base buildings end up with the same prefab, both are moved to the
                // prefabs whose building names match theirs exactly.
                if (BaseBuildings[j].PrefabPointID == thisPrefabID) //We are looking to see if there are two building types for some reason using the same prefab
                {
                    for (int k = 0; k < BuildingPrefabs.Length; k++)
                    {

                        if (BuildingPrefabs[k].DefaultBuildingInScene.thisBuilding.Name == BaseBuildings[i].Name) //there are, so which ever building type is calling this prefab, find the correct prefab script and assign that prefab id instead
                        {
                            Debug.Log(BaseBuildings[i].Name + " was sharing a prefab ID! Assigned " + k + " as it's prefabID, this is the " + BuildingPrefabs[k].DefaultPrefab.name + " prefab!");
                            BaseBuildings[i].PrefabPointID = k;
                        }

                        if (BuildingPrefabs[k].DefaultBuildingInScene.thisBuilding.Name == BaseBuildings[j].Name) //And the same for the other offender
                        {
                            Debug.Log(BaseBuildings[j].Name + " was sharing a prefab ID! Assigned " + k + " as it's prefabID, this is the " + BuildingPrefabs[k].DefaultPrefab.name + " prefab!");
                            BaseBuildings[j].PrefabPointID = k;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Inspector button that logs each base building's prefab ID and prefab name for checking the
    /// links.
    /// </summary>
    [Button()]
    void CheckPrefabs()
    {
        for (int i = 0; i < BaseBuildings.Length; i++)
        {
            Debug.Log("Building ID " + i + ", " + BaseBuildings[i].Name + " is using Prefab ID " + BaseBuildings[i].PrefabPointID + ", " + BuildingPrefabs[BaseBuildings[i].PrefabPointID].DefaultPrefab.name);
        }
    }

    /// <summary>
    /// Inspector button that logs every base building giving the chosen type.
    /// </summary>
    [Button(ButtonStyle.FoldoutButton)]
    void CheckWhatGives(Building.GiveType GiveType)
    {
        for (int i = 0; i < BaseBuildings.Length; i++)
        {
            if (BaseBuildings[i].DoesGive(GiveType))
            {
                Debug.Log(BaseBuildings[i].Name + " does give " + GiveType.ToString());
            }
        }
    }

    /// <summary>
    /// The chicken shown by the open legendary camera; it is set only by a non-null ai and cleared
    /// when the camera closes.
    /// </summary>
    private ChickenAI currentEntering;

    /// <summary>
    /// Entry of BuildingPrefabs that pairs a spawnable prefab with its cached BuildingInScene and
    /// shop sprite; PrefabPointID indexes this array.
    /// </summary>
    [System.Serializable]
    public struct BuildingPrefab
    {
        [Tooltip("The default prefab used when initially creating the Building.")]
        public GameObject DefaultPrefab;
        [Tooltip("The BuildingInScene script reference, used to grab and assign level models")]
        public BuildingInScene DefaultBuildingInScene;
        public Sprite BuildingSprite;
    }
}
