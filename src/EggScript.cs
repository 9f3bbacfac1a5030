/*
 * Once BeginHatch is called, an egg replays its "Tapped" animation until it has finished five
 * times. It then releases its fracture object, asks the manager for a chook at its position and
 * hides itself. The last egg also sets the manager's dance flag.
 */
using UnityEngine;

public class EggScript : MonoBehaviour
{
    Animator myAnim;
    bool hatching;
    int tapCount;
    public Transform fracture;
    public bool isLast;

    // Use this for initialization
    void Start()
    {
        myAnim = GetComponent<Animator>();
        myAnim.SetBool("Active", true);

        EggSceneManager.instance.RegisterEgg(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (!hatching) return;

        AnimatorStateInfo state = myAnim.GetCurrentAnimatorStateInfo(0);

        // A play counts as finished when the current state on layer 0 is tagged Tapped and has
        // passed 90% of its length.
        if (state.tagHash == Animator.StringToHash("Tapped") && state.normalizedTime > 0.9f)
        {
            tapCount++;
            // BeginHatch starts the first play and four retriggers follow, so the fifth finished
            // play (tapCount 5) breaks the egg.
            if(tapCount > 4)
            {
                // The fracture is detached so that deactivating the egg does not also hide it.
                fracture.parent = null;
                fracture.gameObject.SetActive(true);
                EggSceneManager.instance.SpawnNextChook(transform.position);
                gameObject.SetActive(false);

                if (isLast) EggSceneManager.dance = true;
            }
            else
            {
                myAnim.SetTrigger("Tapped");
            }
        }
    }

    public void BeginHatch()
    {
        hatching = true;
        myAnim.SetTrigger("Tapped");
    }
}
