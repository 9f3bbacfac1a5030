using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class ConstructionHandler : MonoBehaviour {

   public static ConstructionHandler instance;
   public Camera mainCamera;
   public GameController gameController;
   public UIHandler uiHandler;
   public FarmBoundsHandler boundsHandler;
   public InfoRingHandler infoRingHandler;
   public ChickenHandler chickenHandler;

   public RectTransform ConstructionUI, CurrentUI;
   public BuildingContructionCollisionChecker collisionChecker;
   public InteractionPointColChecker interactionColChecker;
   public AudioSource CollisionCheckerAudio;
   public GameObject ConstructionModeTitle; //Title at the top of the screen that you see during construction mode all the time
   public ParticleSystem DustSystem; //When a building is placed, this goes off

   //All of these are basically just bools that decide what state the player can be in.
   [Header("Construction")]
   public bool InConstructionMode;
   public bool IsConstructing;
   public bool FromShop;
   public bool GrabbedObject;
   public bool GrabbedObjectFromButton; //True if you're clicking the move button in any building panel
   public bool CanPlace;
   public bool IsColliding;
   public bool IsCollidingInteraction; //Conflict specific to buildings with interactions
   public bool IsOnFarm;
   public bool Rotating; //In that white section where you can rotate the building at the ned of construction.

   [Header("Current Building In Construction")]
   //These is all information for the current building you're working with.
   public GameObject CurrentBuildingObj;
   public IInteractionHelper currentBuildingHelper;
   public Building CurrentBuilding;
   public BuildingInScene CurrentBuildingInScene;
   public int CurrentBuildingID;

   [Header("Materials")]
   public Material BuildingNormalMaterial, BuildingGoodMaterial, BuildingErrorMaterial;
   public Image TempCollisionImage, TempCollisionImageEdit; //The red U on the ground below you when you place a building on a path

   [Header("Inputs")] //For grabbing and lifing
   public LayerMask BuildingLayer, GroundLayer;
   public Vector3 BuildingToPos;
   private Vector3 InitialBuildingPosition;
   private Vector3 InitialBuildingRotation;
   [ReadOnly] public Vector3 BuildingMoveButtonOffset; //When you click in the middle of a building, the building will snap to that position. To snap it to your position you need to know how far away the click was from the exact middle.

   //The same but for rotating.
   public Vector3 BuildingToRot;
   [ReadOnly] public Vector3 InitialBuildingRot;

   private Ray inputRay, inputRayFromButton;
   private RaycastHit inputRayHit, inputRayFromButtonHit;

   //All this is just for the construction UI that moves with the building
   [Header("Construction UI")]
   public RectTransform CanvasRect;
   private Vector2 ConstructionUIProportionalPosition = new Vector2();
   private Vector2 ConstructionUIOffset, ConstructionUIViewportPosition, InfoPos = new Vector2();
   private Vector3 ConstructionUIScale = new Vector3();

   private Vector3 localPos, inputPos, relPos;
   private float addAngle, finalAngle;

   private bool displayedWarning;

   //Called when a building is constructed - is used to track achievements!
   public delegate void OnConstructDelegate(int BuildingID);
   public event OnConstructDelegate OnConstruct;

   //Called when a building is deleted by you in the construction mode!
   public delegate void OnBuildingDeletion(BuildingInScene building);
   public event OnBuildingDeletion BuildingDeleted;

   //Set's the UI offset.
   void Start() {
      instance = this;
      DustSystem.transform.parent = null;
      // Half the canvas size, subtracted in Update so a viewport point maps to a localPosition
      // about the canvas centre. For a 1920x1080 canvas this is (960, 540), so a building at
      // viewport (0.5, 0.5) puts the UI at (0, 0).
      ConstructionUIOffset = new Vector2(CanvasRect.sizeDelta.x / 2, CanvasRect.sizeDelta.y / 2); //The UI size
   }

   void Update() {

      if(IsConstructing) { //Only when constructing

         if(FromShop) { //Only calculate this if it's a new building - the building edit UI will stay in one place in the UI layout

            ConstructionUIViewportPosition = mainCamera.WorldToViewportPoint(CurrentBuildingObj.transform.position); //Take the world position, convert it to a position relative to the screen, then to the UI space.
            ConstructionUIProportionalPosition.x = ConstructionUIViewportPosition.x * CanvasRect.sizeDelta.x;
            ConstructionUIProportionalPosition.y = ConstructionUIViewportPosition.y * CanvasRect.sizeDelta.y;
            // Viewport coordinates run 0 to 1, so scaling by the canvas size and removing the
            // half-size offset gives a centre-relative position. Viewport (0.75, 0.25) on
            // 1920x1080 becomes (1440, 270) and then (480, -270).
            InfoPos.x = ConstructionUIProportionalPosition.x - ConstructionUIOffset.x;
            InfoPos.y = ConstructionUIProportionalPosition.y - ConstructionUIOffset.y; //Takes the UI offset into mind.
            ConstructionUI.localPosition = InfoPos; //Apply calculations.

            //The scale at which the UI should be at - so it'll feel more proportional to the zoom of the camera
            ConstructionUIScale.x = Mathf.Clamp(1 / (mainCamera.orthographicSize / 6), 0.75f, 1.5f);
            ConstructionUIScale.y = Mathf.Clamp(1 / (mainCamera.orthographicSize / 6), 0.75f, 1.5f);
            ConstructionUIScale.z = Mathf.Clamp(1 / (mainCamera.orthographicSize / 6), 0.75f, 1.5f);
            ConstructionUI.localScale = ConstructionUIScale;
         }

         //Can we actually place the building, have we detected any collisions with other buildings or interactions?
         //We cannot place if we're not over the farm too.
         if(collisionChecker.canPlace && IsOnFarm && interactionColChecker.canPlace) {
            CanPlace = true;
         } else {
            CanPlace = false;
         }

         //Changes the color for visuals. Some won't get used because of performance though, so these might be irrelevant.
         if(CanPlace) {
            CurrentBuildingInScene.currentRenderer.material = BuildingGoodMaterial;
            TempCollisionImage.enabled = false;
            TempCollisionImageEdit.enabled = false;
         } else {
            CurrentBuildingInScene.currentRenderer.material = BuildingErrorMaterial;
            TempCollisionImageEdit.enabled = true;
            TempCollisionImage.enabled = true;
         }

         if(gameController.useTouchControls) { //Are you on mobile?

            // Input is only read while exactly one finger is down. A second finger stops dragging
            // and rotating for that frame but leaves GrabbedObject as it was.
            if(Input.touchCount == 1) { //If the player's not buying multiple things at once.

               Touch t = Input.GetTouch(0); //Just get the first touch, the second one would be for multitouch for some reason.

               inputRay = mainCamera.ScreenPointToRay(t.position); //Turn the screen position into a ray for the game world.
               // The hit goes into inputRayHit, and the return value is ignored. When nothing is
               // hit, the collider checked below is expected to be null, which clears
               // GrabbedObject.
               gameController.RaycastCareForUI(inputRay, 1000f, BuildingLayer.value, out inputRayHit, t.position); //Does the raycast from {inputRay} to the game world, getting something that's on the same layer as our building

               //If you've just touched the screen, check if you're touching the building, and begin to move it.
               if(t.phase == TouchPhase.Began) { //If the player's clicked and it's the first click (attempt not constant click)

                  // GrabbedObject is decided only on the first frame of a touch, so dragging has
                  // to start on the building itself. It then stays set until the touch ends, even
                  // if the finger slides off the building.
                  if(inputRayHit.collider == null) {
                     GrabbedObject = false;
                  } else if(inputRayHit.collider.gameObject == CurrentBuildingObj) {
                     GrabbedObject = true; //IF you're not clicking any buildings, you cannot move one.
                  } else {
                     GrabbedObject = false;
                  }
               }

               //After you let go of the raycast, you're no longer clicking on the building.
               if(t.phase == TouchPhase.Ended) {
                  GrabbedObject = false;
               }


               if(GrabbedObject) { //If you're constantly touching the building.

                  // The same inputRayHit is reused here for a ground cast. The building follows
                  // the exact ground point under the finger, with no offset, because the drag
                  // started on the building.
                  if(gameController.RaycastCareForUI(inputRay, 1000f, GroundLayer.value, out inputRayHit, t.position)) {
                     MoveBuilding(inputRayHit.point);
                  }

               } else if(GrabbedObjectFromButton) { //If you're using the move button in the UI

                  // This uses a plain Physics.Raycast rather than RaycastCareForUI, so dragging
                  // from the move button keeps working while the pointer is over UI.
                  if(Physics.Raycast(inputRay, out inputRayFromButtonHit, 1000f, GroundLayer.value)) { //Casts a ray from your click to just the ground.
                                                                                                       //Tldr; we raycast, but have to first raycast to the ground, asking where the ground is below the building (because of that BuildingMoveButtonOffset thing the center of the building will follow with you around)
                                                                                                       //and move the building somewhere on the ground.
                     MoveBuilding(inputRayFromButtonHit.point + BuildingMoveButtonOffset);
                  }
               }

               // Rotation is applied separately from the two move branches, so the building can
               // move and rotate in the same frame.
               if(Rotating) { //This is just all to do with the building rotation - an angle that gets smaller and larger as you rotate it around.
                  RotateBuilding(t.position);
               }

            }

         } else { //If you're playing on PC.

            // This is the mouse version of the touch logic. The grab is decided on the press frame
            // and cleared on release, and movement is only applied while the button is held.
            if(Input.GetMouseButtonDown(0)) { //If the player's clicked and it's the first click (attempt not constant click)

               inputRay = mainCamera.ScreenPointToRay(Input.mousePosition);//Turn the screen position into a ray for the game world.
               gameController.RaycastCareForUI(inputRay, 1000f, BuildingLayer.value, out inputRayHit, Input.mousePosition); //Does the raycast from {inputRay} to the game world, getting something that's on the same layer as our building

               //If you've just touched the screen, check if you're touching the building, and begin to move it.
               if(inputRayHit.collider == null) {
                  GrabbedObject = false;
               } else if(inputRayHit.collider.gameObject == CurrentBuildingObj) {
                  GrabbedObject = true; //IF you're not clicking any buildings, you cannot move one.
               } else {
                  GrabbedObject = false;
               }
            }

            if(Input.GetMouseButtonUp(0)) { //After you let go of the raycast, you're no longer clicking on the building.
               GrabbedObject = false;
            }



            if(Input.GetMouseButton(0)) { //All of that 'If you're constantly touching' stuff but for a mouse.

               if(GrabbedObject) {

                  inputRay = mainCamera.ScreenPointToRay(Input.mousePosition);
                  if(gameController.RaycastCareForUI(inputRay, 1000f, GroundLayer.value, out inputRayHit, Input.mousePosition)) {
                     MoveBuilding(inputRayHit.point);
                  }

               } else if(GrabbedObjectFromButton) {

                  //All of this is just a copy and past from above, but replacing t.position with Input.mousePosition;
                  inputRay = mainCamera.ScreenPointToRay(Input.mousePosition);
                  if(Physics.Raycast(inputRay, out inputRayFromButtonHit, 1000f, GroundLayer.value)) {
                     MoveBuilding(inputRayFromButtonHit.point + BuildingMoveButtonOffset);
                  }
               }

               if(Rotating) { //This is just all to do with the building rotation - an angle that gets smaller and larger as you rotate it around.
                  RotateBuilding(Input.mousePosition);
               }
            }
         }

         //This is done in real time so the position will be applied to the building immedietly without the screen having to update/render the frame somehow.
         CurrentBuildingObj.transform.position = BuildingToPos;
         CurrentBuildingObj.transform.rotation = Quaternion.Euler(BuildingToRot);
      }
   }

   //Exit/Start construction mode.
   public void ToggleConstructionMode() {

      // While the shop panel is open, this toggle does nothing in either direction, and no sound
      // plays.
      if(uiHandler.ShopPanelOpen) { //If the shop is open, entering construction mode will be impossible.
         return;
      }

      AudioManager.instance.PlayUISound((int)AudioManager.UIPanelSoundType.Submit);

      if(InConstructionMode) {
         ExitConstructionMode();
      } else if(!InConstructionMode) {
         EnterConstructionMode();
      }
   }

   //UI and building position and stuff - done at the very start of the editing process
   public void EnterConstructionMode() {

      // This guard makes calling Enter twice harmless. Without it, a second call would rerun
      // StartBuildingEdit setup on the selected building.
      if(InConstructionMode) {
         return;
      }

      infoRingHandler.ButtonHolder.gameObject.SetActive(false);
      infoRingHandler.QuickInfoHolder.gameObject.SetActive(false);
      infoRingHandler.EditHolder.gameObject.SetActive(true);

      // If a building is already selected, it goes straight into edit, unless something is
      // already being constructed: that building stays the one moved.
      if(infoRingHandler.CurrentTarget && !IsConstructing) { //If there's a current building already selected, that needs to be edited.
         CurrentBuildingObj = infoRingHandler.CurrentTarget.gameObject;
         StartBuildingEdit(infoRingHandler.SelectedBuildingInScene, infoRingHandler.SelectedBuilding, infoRingHandler.EditHolder);
      }

      InConstructionMode = true;
      ConstructionModeTitle.SetActive(true);

      if(infoRingHandler.UpgradeInterface.isOpen) { //If you're in the upgrade minigame whilst entering this mode, close the minigame
         infoRingHandler.UpgradeInterface.HidePanel();
      }

      if(uiHandler.EggShopOpen) {
         uiHandler.ToggleEggShop(); 
      }
   }

   //Trigger a building placement and exit/off your camera mode.
   public void ExitConstructionMode() {

      if(!InConstructionMode) {
         return;
      }

      InConstructionMode = false;

      infoRingHandler.ButtonHolder.gameObject.SetActive(true); //Undo all the the stuff from earlier
      infoRingHandler.QuickInfoHolder.gameObject.SetActive(true);
      infoRingHandler.EditHolder.gameObject.SetActive(false);

      // Leaving the mode never leaves a ghost behind. A new shop building is destroyed with no
      // charge, and an edited one is committed or reverted by StopBuildingEdit.
      if(IsConstructing) { //If you're still moving a building, a new one gets cancelled and an edited one gets placed where it currently is.
         if(FromShop) {
            StopBuilding(true);
         } else {
            StopBuildingEdit();
         }
      }

      ConstructionModeTitle.SetActive(false);
   }

   //Beginning of the seriously important building code - places the ghost building into the game.
   public void StartBuilding(int buildingID, bool fromShop) {

      // Only one building can be constructed at a time. A second call is ignored rather than
      // queued.
      if(IsConstructing) {
         return; //Already constructing a building in another panel?
      }

      collisionChecker.ResetCollisionChecker();
      interactionColChecker.ResetCollisionChecker();
      // A new construction must ask for delete confirmation again.
      displayedWarning = false;

      CurrentUI = ConstructionUI; //Use the panel that already exists in the game.

      // This is the screen centre in pixels. Screen.width / 2 is integer division, so 1921 gives
      // 960.
      Vector3 UIStart = new Vector3(); //Places the UI checker halfway up the screen, the building will follow it from there
      UIStart.x = Screen.width / 2;
      UIStart.y = Screen.height / 2;

      CurrentBuildingID = buildingID; //Beginning of everything important - create (place) the ghost building we can play around with before confirming its placement, and get information for it.
      // BaseBuildings is indexed by buildingID, and its PrefabPointID in turn indexes
      // BuildingPrefabs. Both must be valid indices or this throws.
      CurrentBuildingObj = Instantiate(gameController.BuildingPrefabs[gameController.BaseBuildings[buildingID].PrefabPointID].DefaultPrefab, null);
      currentBuildingHelper = CurrentBuildingObj.GetComponent<IInteractionHelper>(); //Some prefabs will have interaction helpers already attached to the building.
      CurrentBuildingInScene = CurrentBuildingObj.GetComponent<BuildingInScene>();

      inputRay = mainCamera.ScreenPointToRay(UIStart);
      // If the centre ray misses the ground, BuildingToPos keeps its previous value, and the ghost
      // jumps there on the next Update.
      if(Physics.Raycast(inputRay, out inputRayHit, 1000f, GroundLayer.value)) {
         BuildingToPos = inputRayHit.point;
         CurrentBuildingObj.transform.position = BuildingToPos;
      }

      collisionChecker.gameObject.SetActive(true);
      collisionChecker.SetUpCollisionChecker(CurrentBuildingObj.GetComponent<BoxCollider>()); //Sets up the box collider on the building to be the detector for other buildings

      //Most buildings will deactivate this slot because they don't need to use it.
      if(currentBuildingHelper != null) {
         interactionColChecker.gameObject.SetActive(true);
         // Only the first interaction point's trigger is checked, so a helper must have at least
         // one point.
         interactionColChecker.SetUpCollisionChecker(currentBuildingHelper.Points[0].triggerCollider, currentBuildingHelper); //Sets up the interaction checker too
         interactionColChecker.currentBuilding = CurrentBuildingObj;
      } else {
         // Without this, a canPlace value left over from a previous building with an interaction
         // point could block placement.
         interactionColChecker.canPlace = true;//otherwwise this will never be able to be placed.
      }

      collisionChecker.currentBuilding = CurrentBuildingObj;

      CurrentBuilding = gameController.BaseBuildings[buildingID]; //Track what building base this is - a base is the game sided information on everything that you're able to make, regardless of amount - so copies will stay the same.
      BuildingToRot = CurrentBuildingObj.transform.rotation.eulerAngles;

      // This tests the spawn point once. After that, MoveBuilding keeps IsOnFarm updated.
      if(boundsHandler.CurrentFarmBounds.Contains(CurrentBuildingObj.transform.position)) {
         IsOnFarm = true; //Do we need to check if this building is over the field or has it moved outside of it?
      } else {
         IsOnFarm = false;
      }

      FromShop = fromShop; //Track if it's a building from the shop (and will need booting higher up on the screen) or from editing (always has booted up UI already higher up)
      IsConstructing = true; //allows for moving of the building to be allowed.
   }

   //Begin editing a building for something that's already been placed in the game.
   public void StartBuildingEdit(BuildingInScene buildingToEdit, Building buildingReference, RectTransform toUI) {

      if(IsConstructing) {
         return; //If we're currently editing another building, return.
      }

      displayedWarning = false;
      TempCollisionImageEdit.enabled = false;

      CurrentUI = toUI;
      CurrentBuildingObj = buildingToEdit.gameObject;
      currentBuildingHelper = CurrentBuildingObj.GetComponent<IInteractionHelper>(); //IInteractionHelper is an attribute that some buildings have that help give them multiple interaction caps.
      CurrentBuildingInScene = buildingToEdit;
      CurrentBuilding = buildingReference;

      Vector3 UIStart = new Vector3();
      UIStart.x = Screen.width / 2;
      UIStart.y = Screen.height / 2;

      collisionChecker.gameObject.SetActive(true); //Collision checker refers to the square that appears around your building and changes colors depening on if it's on another one.
      collisionChecker.SetUpCollisionChecker(CurrentBuildingObj.GetComponent<BoxCollider>());

      if(currentBuildingHelper != null) { //Checks the building we're checking against for an interaction point.
         interactionColChecker.gameObject.SetActive(true);
         interactionColChecker.SetUpCollisionChecker(currentBuildingHelper.Points[0].triggerCollider, currentBuildingHelper); //The interaction checker just looks a little like a box for  movement
         interactionColChecker.currentBuilding = CurrentBuildingObj;
      } else {
         interactionColChecker.canPlace = true; //This basically just means you're ignoring the interaction checker for this building.
      }

      collisionChecker.currentBuilding = CurrentBuildingObj;

      // The saved values are read back by StopBuildingEdit to snap the building back when the move
      // can't be committed.
      InitialBuildingPosition = buildingReference.buildingPosition.Value(); //Kept so the building can go back if it can't be placed.
      InitialBuildingRotation = CurrentBuildingObj.transform.rotation.eulerAngles;
      BuildingToPos = buildingReference.buildingPosition.Value();
      BuildingToRot = CurrentBuildingObj.transform.rotation.eulerAngles;

      // The edited building's base ID is found by name, so StopBuilding, Clone and Delete can
      // index BaseBuildings the same way the shop path does.
      CurrentBuildingID = gameController.GrabBaseBuilding(CurrentBuilding.Name).ID; //gotta search through all these guys to find which one it refers to.

      if(boundsHandler.CurrentFarmBounds.Contains(CurrentBuildingObj.transform.position)) {
         IsOnFarm = true; //Same as the other function.
      } else {
         IsOnFarm = false;
      }

      FromShop = false; //Is just building from existance, not from shop. Affects the way the UI moves around whilst constructing.
      IsConstructing = true; //Allow for moving.
   }

   //So that moving a building will use the button as the middle instead of the position of the cursor directly
   public void CalcMoveButtonOffset(Vector2 inputPos) {
      inputRayFromButton = mainCamera.ScreenPointToRay(inputPos);
      Physics.Raycast(inputRayFromButton, out inputRayFromButtonHit, 1000f, GroundLayer.value);
      // This is computed once when the move button is pressed. Each drag frame adds it to the
      // ground point, so the building keeps its distance from the pointer instead of centring on
      // it. A building at (5, 0, 5) with the button hit at (3, 0, 4) gives an offset of (2, 0, 1).
      // If the ray misses, the hit keeps its previous value.
      BuildingMoveButtonOffset = CurrentBuildingObj.transform.position - inputRayFromButtonHit.point; //Turn into a manipulatable of distance between building and click. Done once.
   }

   //Moving a building from a certain position to another.
   public void MoveBuilding(Vector3 toPos) {
      BuildingToPos = toPos;

      // The bounds test uses the new position, as the transform only follows BuildingToPos at the
      // end of Update.
      if(boundsHandler.CurrentFarmBounds.Contains(toPos)) {
         IsOnFarm = true;
      } else {
         IsOnFarm = false;
      }
   }

   //Used when dragging the rotation slider at the end of the process and when turning the building. Allows for floating point numbers - applying the values without screen updating, then moving the building to them in real time.
   public void RotateBuilding(Vector3 fromInputPos) {
       //Rotates a building.
       inputPos = fromInputPos;
       // The angle is measured around CurrentUI's world position, which is compared directly with
       // the screen-space pointer position.
       localPos = CurrentUI.position;

       relPos = localPos - inputPos;
       relPos.Normalize();
       // Atan2(x, y) gives the pointer angle in degrees, measured from the up axis. The constant
       // 64 is added to it, and the result is added to InitialBuildingRot.y, so the rotation is
       // absolute, not cumulative. For a pointer directly below the UI, the angle is 0 plus 64, so
       // the rotation becomes the initial y plus 64.
       addAngle = Mathf.Atan2(relPos.x, relPos.y) * Mathf.Rad2Deg + 64.0f;
       finalAngle = InitialBuildingRot.y + addAngle;
       BuildingToRot.y = finalAngle;
   }

   //Done when you let go of the rotation slider, or if you click outside the rotation UI - tries placing the building.
   public void TryPlacing() {
      // When the placement is invalid, nothing happens and the building stays in construction, so
      // the player can keep moving it.
      if(CanPlace) {
         StopBuilding(false); //In this case "Cancelling" is false. It's just placement. In StopBuilding()
      }
   }

   //Places (or cancels) a new building - registers it into the scene and charges for it.
   public void StopBuilding(bool cancel) {

      // This parks the follow UI off-screen, because Update only moves it again once a new shop
      // build starts.
      ConstructionUI.localPosition = new Vector3(0, -500, 0);

      // The cancel path leaves collisionChecker active, unlike the placement path.
      if(cancel) { //If you're doing this, you don't want to finish the building process, so all the building's information will be resetted to it's beginning and then deleted.
         CurrentBuildingInScene.currentRenderer.material = BuildingNormalMaterial; //Rather than a construction material, it'll use the building's real material in the scene.
         CurrentBuilding = null;
         CurrentBuildingInScene = null;
         collisionChecker.ResetCollisionChecker();
         interactionColChecker.ResetCollisionChecker();
         Destroy(CurrentBuildingObj);
         CurrentBuildingObj = null;
         IsConstructing = false;
         GrabbedObject = false;
         return;
      }

      AudioManager.instance.PlayAudioPerformer(DustSystem.transform, AudioManager.AudioPerformerType.Building); //Play the explosion sound like in a 80's action movie

      DustSystem.transform.position = CurrentBuildingObj.transform.position + new Vector3(0, 0.25f, 0); //Move the smoke particle with the building.
      DustSystem.Play();

      IsConstructing = false; //No longer able to do any building actions
      GrabbedObject = false;
      GrabbedObjectFromButton = false;
      Rotating = false;

      collisionChecker.ResetCollisionChecker();
      interactionColChecker.ResetCollisionChecker();
      collisionChecker.gameObject.SetActive(false);

      // This is a first-fit search for a free slot. A slot is free when its ID is -1, and the slot
      // index becomes the building's ID, so Buildings[ID] always refers back to the same slot.
      int newBuildingID = -1;
      for(int i = 0; i < gameController.Buildings.Length; i++) {
         if(gameController.Buildings[i].ID == -1) {
            gameController.Buildings[i].SetToDefault(CurrentBuilding); //When a building essentially "doesn't exist", the default on the array will be an ID of -1 - meaning we can fill that slot instead.

            gameController.Buildings[i].PublicFacingName = gameController.Buildings[i].Name;
            gameController.Buildings[i].ID = i; //Set what ID this building is, so if we refer to it later we'll know where it is in the array.

            if(gameController.Buildings[i].DoesDrain()) { //Checks if we need to make the building drain over time. It's not always good.

               if(TutorialHandler.instance.InTutorial) { //Drain it by one if we're in the tutorial.
                  // In the tutorial, the first give is set to one less than its full amount, and
                  // StartDrains is skipped.
                  gameController.Buildings[i].Gives[0].UsedAmount = gameController.Buildings[i].Gives[0].GiveAmount - 1;
               } else { //otherwise drain it normally.
                  gameController.Buildings[i].StartDrains(); //Calc's the drain time.
               }
            }
            CurrentBuilding = gameController.Buildings[i];
            newBuildingID = i;
            break;
         }
      }

      // When every slot is full, the shop building is cancelled with no charge. The recursive call
      // only takes the cancel branch, so it returns straight away.
      if(newBuildingID == -1) { //This wouldn't normally be possible because we cap building amounts at a very low level.
         AlertManager.instance.ActivateWarningAlert("Max Buildings!", string.Format("You've made {0} buildings and have run out of space on your farm! Try removing some older buildings first.", gameController.Buildings.Length));
         StopBuilding(true);
         return;
      }

      // The name is set after the slot is filled, so the new building is counted in the numbering.
      SetBuildingName(CurrentBuilding.BaseBuildingID); //For things like buildings shown to the player, and paths - this just does the (1), (2) thing to the same buildings of the same ID

      // A slot reset by ResetEverything may lack these objects, so they are created before
      // SetVector writes into them.
      if(CurrentBuilding.buildingPosition == null) {
         CurrentBuilding.buildingPosition = new Vector3Class();
      }
      if(CurrentBuilding.buildingRotation == null) {
         CurrentBuilding.buildingRotation = new Vector3Class();
      }

      CurrentBuilding.buildingPosition.SetVector(CurrentBuildingObj.transform.position); //Set it's final position.
      CurrentBuilding.buildingRotation.SetVector(CurrentBuildingObj.transform.rotation.eulerAngles); //...and rotation

      CurrentBuildingInScene.currentRenderer.material = BuildingNormalMaterial;
      CurrentBuildingInScene.thisBuilding = CurrentBuilding; //Hook up back to back the previous information stuff.

      //Coops are the only ones that need special activation.
      if(CurrentBuilding.DoesGive(Building.GiveType.Space)) {
         gameController.chickenMenu.SetCoopNumbers();
      }

      gameController.inScene.Add(CurrentBuildingInScene); //Adds this building into the scene. The scene has a list of all buildings currently in the scene.
      gameController.CalcAllResources(); //Highly intensive recaclulation every time you place a building. Not ideal, but hey. It works. It's more inportant to be accurate than it is performant in this game I think.

      // The cost charged is read before Amount is incremented. Recalculating afterwards raises the
      // price of the next one of this type.
      gameController.RemoveCash(gameController.BaseBuildings[CurrentBuildingID].CurrCost); //This is the base price, not the building's varying cost.
      gameController.BaseBuildings[CurrentBuildingID].Amount++; //More of this building type is now in this scene. Basically +1
      gameController.BaseBuildings[CurrentBuildingID].CalcBaseCurrCost(); //Because each building has their own varying cost, the cost is unique for each one and the base price is increased a little from each one.
                                                                          //Think of it like post inflation - prices get extraordinarily high if you buy them multiple times.
      
      uiHandler.UpdateShopPanelButtonCosts();
      uiHandler.UpdateItemCost(gameController.BaseBuildings[CurrentBuildingID].CurrCost);
      Grid.instance.UpdateGrid();

      // CurrentBuildingID here is the base building ID, not the slot index.
      if(OnConstruct != null) { //I use this in other scripts to track my own achievements. Reference this function and pass that into the event to use it.
         OnConstruct(CurrentBuildingID);
      }

      // This clears the references, so CloneBuilding relies on CurrentBuildingID, which is not
      // cleared, to start the next copy.
      CurrentBuilding = null; //Reset everything.
      CurrentBuildingObj = null;
      CurrentBuildingInScene = null;
   }

   //Similar to the start edit function - makes sure the player doesn't have to place a building again, and returns it to its normal material.
   public void StopBuildingEdit() {

      IsConstructing = false; //Can't move it anymore
      GrabbedObject = false;
      GrabbedObjectFromButton = false;
      Rotating = false;

      collisionChecker.ResetCollisionChecker();
      interactionColChecker.ResetCollisionChecker();
      collisionChecker.gameObject.SetActive(false);
      TempCollisionImageEdit.enabled = false;

      if(!InConstructionMode) { //Outside construction mode, a building that's still selected uses the good material; otherwise the normal one.
         if(infoRingHandler.SelectedBuildingInScene != CurrentBuildingInScene) {
            CurrentBuildingInScene.currentRenderer.material = BuildingNormalMaterial;
         } else {
            CurrentBuildingInScene.currentRenderer.material = BuildingGoodMaterial;
         }

      } else {
         CurrentBuildingInScene.currentRenderer.material = BuildingNormalMaterial;
      }

      //If we can place it due to collisions.
      if(CanPlace && interactionColChecker.canPlace) {
         CurrentBuilding.buildingPosition.SetVector(CurrentBuildingObj.transform.position); //Update scene
         CurrentBuilding.buildingRotation.SetVector(CurrentBuildingObj.transform.rotation.eulerAngles);
         Grid.instance.UpdateGrid();

         DustSystem.transform.position = CurrentBuildingObj.transform.position + new Vector3(0, 0.25f, 0); //Explosion sound fo rthe moved building.
         DustSystem.Play();
         AudioManager.instance.PlayAudioPerformer(DustSystem.transform, AudioManager.AudioPerformerType.Building);
         // This is only called when the move is committed, so a reverted move leaves the
         // interaction points unchanged.
         InteractionPointManager.instance.BuildingMoved(CurrentBuildingInScene); //Turns off the path fences for the chickens that were in the old area, turns them on for the new area.

      } else { //Otherwise we just end up where we were previously.
         // Reverting restores both the saved position and the saved rotation, while
         // buildingPosition and buildingRotation are left unchanged.
         CurrentBuildingObj.transform.position = InitialBuildingPosition;
         CurrentBuildingObj.transform.rotation = Quaternion.Euler(InitialBuildingRotation);
      }
   }

   //Bring the building back into editing/placing mode with the same materials, same everything - but this time as a duplicate.
   public void CloneBuilding() {
      // This places the current building where TryPlacing would, only when CanPlace; if no slot is
      // free it cancels instead.
      if(!CanPlace) {
         return;
      }
      StopBuilding(false); //Stop the building itself (and register it into the scene and such)

      //IF you can actually afford to spend money
      if(gameController.CurrentCash >= gameController.BaseBuildings[CurrentBuildingID].CurrCost) {
          StartBuilding(CurrentBuildingID, true); //Start Building but now true, and it'll be a "new one" for all intents and purpuoses - and start one of the same type.
          // The offset goes on BuildingToPos, not the transform, so it takes effect on the next
          // Update; MoveBuilding checks the offset position against the farm.
          MoveBuilding(BuildingToPos + new Vector3(3, 0, 0)); //Gets offset by 3 though so it won't be ontop of the other one.
      }
   }

   public void DeleteBuilding() {

      //So you don't accidnetly delete things pivotal to the farm.
      if(CurrentBuilding.DoesGive(Building.GiveType.Food) && gameController.CurrentFoodAvaliable - CurrentBuilding.GiveAmountOf(Building.GiveType.Food) < 0) {
         AlertManager.instance.ActivateWarningAlert("Food Shortage!", "You cannot delete this building as it will cause a food shortage!");
         return;
      }

      if(CurrentBuilding.DoesGive(Building.GiveType.Water) && gameController.CurrentWaterAvaliable - CurrentBuilding.GiveAmountOf(Building.GiveType.Water) < 0) {
         AlertManager.instance.ActivateWarningAlert("Water Shortage!", "You cannot delete this building as it will cause a water shortage!");
         return;
      }

      if(CurrentBuilding.DoesGive(Building.GiveType.Space) && gameController.AvaliableSpace - CurrentBuilding.GiveAmountOf(Building.GiveType.Space) < 0) {
         AlertManager.instance.ActivateWarningAlert("Space Shortage!", "You cannot delete this building, you won't have enough space without it!");
         return;
      }

      if(CurrentBuilding.DoesGive(Building.GiveType.Incubation) && CurrentBuilding.IncEggID != -1) {
         AlertManager.instance.ActivateWarningAlert("Incubating Egg!", "You cannot delete this building, it's currently incubating an egg!");
         return;
      }

      // Confirmation takes two presses. The first shows the warning and returns, and the flag is
      // only cleared by starting a new construction or edit. With SkipDeleteMessages set, one
      // press deletes.
      if(!displayedWarning && !gameController.SkipDeleteMessages) { //Display a warning to make sure you really want to delete the building
         AlertManager.instance.ActivateWarningAlert("Delete Building", "This will delete this building. You will receive half the cash you spent back. Press the Delete button again to confirm.");
         displayedWarning = true;
         return;
      }

      //Gather info before going ahead with the deletio
      bool HasGivenSpace = CurrentBuilding.DoesGive(Building.GiveType.Space);

      if(CurrentBuilding.DoesGive(Building.GiveType.Space)) {
         CurrentBuildingInScene.HideBuildingAlert();
      }

      // The base ID is kept before the reset so renaming can still find the building's type.
      int buildingBaseID = CurrentBuilding.BaseBuildingID;

      IsConstructing = false; //Disable construction mode - no way of editing.
      GrabbedObject = false;
      GrabbedObjectFromButton = false;
      Rotating = false;
      gameController.LockRaySelection = true; //Don't allow for ray selection
      infoRingHandler.HideRing();

      collisionChecker.ResetCollisionChecker();
      collisionChecker.transform.parent = transform;
      interactionColChecker.OnBuildingDelete(); //If any chickens are detected to interaction with this one
      interactionColChecker.gameObject.SetActive(false); //deactivate both checkers for collisions.
      collisionChecker.gameObject.SetActive(false);
      TempCollisionImageEdit.enabled = false;

      gameController.inScene.Remove(CurrentBuildingInScene); //Not in the scene anymore.

      // The refund is half of the price after Amount is decremented. At that point the price
      // matches what the last purchase of this type cost, as long as CalcBaseCurrCost depends only
      // on Amount. For example, if the current price is 100, the refund is 50.
      gameController.BaseBuildings[CurrentBuildingID].Amount--; //That's right, two different things, since the base for the building still has the building alive.
      gameController.BaseBuildings[CurrentBuildingID].CalcBaseCurrCost(); //And the cost (due to amount change.) In shop
      gameController.AddCash(gameController.BaseBuildings[CurrentBuildingID].CurrCost / 2); //You can get half the building's cost back.

      uiHandler.UpdateShopPanelButtonCosts();
      uiHandler.UpdateItemCost(gameController.BaseBuildings[CurrentBuildingID].CurrCost);

      //Set up in GameController.StartGame()
      gameController.Buildings[CurrentBuilding.ID].ResetEverything(); //Turns the slot in the building array back into an empty one that can be overwritten.

      // Renaming runs after the slot is freed, so the remaining buildings of this type are
      // renumbered without a gap.
      SetBuildingName(buildingBaseID); //If other stuff is bhind it, it will shift its name.

      CurrentBuilding = null;

      for(int i = 0; i < chickenHandler.Chickens.Length; i++) {
         // A chicken counts as orphaned when its coop slot now has ID -1. Each one moves to the
         // coop returned by GrabEmptyCoop and adds one to that coop's used space.
         if(chickenHandler.Chickens[i].isAssigned && gameController.Buildings[chickenHandler.Chickens[i].AssignedCoopID].ID == -1) { //Chickens whose coop was deleted get moved to an empty coop.

            chickenHandler.Chickens[i].AssignedCoopID = gameController.GrabEmptyCoop().ID;
            gameController.Buildings[chickenHandler.Chickens[i].AssignedCoopID].UpdateUsedAmount(1, Building.GiveType.Space);
         }
      }

      if(HasGivenSpace) { //This was done earlier
         gameController.chickenMenu.SetCoopNumbers();
      }

      // CurrentBuildingObj is still the deleted building here, so the dust plays at its spot
      // before it is destroyed.
      DustSystem.transform.position = CurrentBuildingObj.transform.position + new Vector3(0, 0.25f, 0);
      DustSystem.Play(); //Play the explosion vfx.

      if(BuildingDeleted != null) { //My other own scripts track my achievements

         // Subscribers are called before Destroy, so the object is still valid during the event.
         BuildingDeleted(CurrentBuildingInScene);
      }

      Destroy(CurrentBuildingInScene.gameObject); //Destroy it in the scene

      // Resources are recalculated last, after inScene, the slots and the chickens have been
      // updated.
      gameController.CalcAllResources(); //Recalculate food, space - anything that isn't the buildings.
   }

   /// <summary>
   /// Numbering follows slot order, not placement order. Path buildings still advance the counter
   /// but keep their own PublicFacingName.
   /// </summary>
   public void SetBuildingName(int BaseBuildingID) {
      int buildingCount = 0;

      for(int i = 0, l = gameController.Buildings.Length; i < l; i++) {

         if(gameController.Buildings[i].ID == -1) {
            continue;
         }

         if(gameController.Buildings[i].BaseBuildingID == BaseBuildingID) {

            if(gameController.Buildings[i].Category != Building.BCategory.Path) { //Paths are managed separately because paths snap to each other.
               gameController.Buildings[i].PublicFacingName = gameController.Buildings[i].Name + " " + (buildingCount + 1);
            }

            buildingCount++;
         }
      }
  }
}
