/*
 * Turns a UI element about its z axis to follow the mouse while the left button is held. A press
 * on this object sets isRotating, each Update feeds the mouse position into CalcPointerRot, and
 * release puts the z angle back to zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CamRotatePointer : MonoBehaviour, IPointerDownHandler
{
    public GameController gameController;

    public Camera mainCamera;

    public RectTransform toRotate;

    public RectTransform pointerParent;

    public Vector3 initRot, additiveRot, finalRot;

    public Vector3 inputPos;

    public Vector3 pointerPos;

    public Vector3 relPos;

    public float initAngle, addAngle, finalAngle;

    public float currPointerRot;

    public bool isRotating;

    private Vector3 pointerToRot;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // With touch controls on, mouse input is ignored and nothing is rotated or reset.
        if (gameController.useTouchControls)
        {

            return;
        }

        if (isRotating)
        {
            if (Input.GetMouseButtonUp(0))
            {
                finalAngle = 0;
                addAngle = 0;
                // Only z is ever assigned, so x and y of pointerToRot stay zero.
                pointerToRot.z = 0;
                toRotate.localRotation = Quaternion.Euler(pointerToRot);
                isRotating = false;

            }

            // After a release isRotating is false, so this CalcPointerRot call returns at once.
            inputPos = Input.mousePosition;
            CalcPointerRot();
        }
    }

    //Calculate relative pos ,howmuch to rotate pointer
    public void CalcPointerRot()
    {
        if (!isRotating)
        {
            return;
        }

        pointerPos = pointerParent.position;

        relPos = pointerPos - inputPos;

        relPos.Normalize();


        // Mouse directly below the parent gives relPos (0,1), 90 degrees, so finalAngle is 180;
        // directly to the right gives 180 and 270.
        addAngle = Mathf.Atan2(relPos.y, relPos.x) * Mathf.Rad2Deg;

        finalAngle = initAngle + addAngle + 90;

        pointerToRot.z = finalAngle;

        toRotate.localRotation = Quaternion.Euler(pointerToRot);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Further presses are ignored until the mouse button is released.
        if (isRotating)
        {
            return;
        }


        initRot = mainCamera.transform.localRotation.eulerAngles;

        initAngle = 0;

        isRotating = true;
    }


}
