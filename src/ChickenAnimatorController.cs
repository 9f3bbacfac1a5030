/*
 * Drives a chicken's Animator by parameter name. The first instance to run Awake fills a static
 * table that maps each listed name to the integer id from Animator.StringToHash. The setter
 * methods then look ids up in that table instead of hashing on every call. Each setter returns
 * without touching the Animator while this object is inactive in the hierarchy. A name missing
 * from the table yields null, and the cast to int then throws, so callers must use only the listed
 * parameters.
 */
using UnityEngine;
using System.Collections;
using Sirenix.OdinInspector;

public class ChickenAnimatorController : MonoBehaviour {
	public Animator myAnimator;
    /// <summary>
    /// Shared by every instance and by the static GetHash. It stays null until some instance runs
    /// Awake, so GetHash called before then throws.
    /// </summary>
    public static Hashtable table;

    void Awake() {
		// Falls back to an Animator on a child object when this object has none of its own.
		myAnimator = GetComponent<Animator> ();
		if (myAnimator == null) {
			myAnimator = GetComponentInChildren<Animator> ();
		}

        // Only the first instance to wake builds the table; later instances reuse it unchanged.
        if (table == null)
        {
            table = new Hashtable();
            table.Add("Moving", Animator.StringToHash("Moving"));
            table.Add("MoveSpeed", Animator.StringToHash("MoveSpeed"));
            table.Add("IdleNum", Animator.StringToHash("IdleNum"));
            table.Add("TalkNum", Animator.StringToHash("TalkNum"));
            table.Add("Peck", Animator.StringToHash("Peck"));
            table.Add("Talk", Animator.StringToHash("Talk"));
            table.Add("IsFlapping", Animator.StringToHash("IsFlapping"));
            table.Add("Swim", Animator.StringToHash("Swim"));
            table.Add("Fly", Animator.StringToHash("Fly"));
            table.Add("Wash", Animator.StringToHash("Wash"));
            table.Add("Dance", Animator.StringToHash("Dance"));
            table.Add("DanceNum", Animator.StringToHash("DanceNum"));
            table.Add("Attack", Animator.StringToHash("Attack"));
            table.Add("Spawn", Animator.StringToHash("Spawn"));
            table.Add("InteractionNum", Animator.StringToHash("InteractionNum"));
            table.Add("Interaction", Animator.StringToHash("Interaction"));
            table.Add("TapBod", Animator.StringToHash("TapBod"));
            table.Add("Stumble", Animator.StringToHash("Stumble"));
            table.Add("StumbleNum", Animator.StringToHash("StumbleNum"));
            table.Add("OnDamage", Animator.StringToHash("OnDamage"));
            table.Add("OnDeath", Animator.StringToHash("OnDeath"));
        }
	}

    public static int GetHash(string id)
    {
        return (int)table[id];
    }

    public void EnableAnimation(string name) {
        
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        myAnimator.SetBool((int)table[name], true);
	}

    public void SetAnimatorFloat(string name, float value) {

        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        myAnimator.SetFloat(GetHash(name), value); 
    }

	public void DisableAnimation(string name) {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        // The Animator's own object is checked as well, because Awake may have picked an Animator
        // on a child object.
        if (myAnimator.gameObject.activeInHierarchy)
        {
            myAnimator.SetBool((int)table[name], false);
        }
    }

	public void SetTrigger(string name) {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        	myAnimator.SetTrigger (GetHash(name));
	}

	public bool IsFlapping(AnimatorStateInfo info) {
		// The info passed in is overwritten with layer 0's current state, and only that state's
		// tag decides the result.
		info = myAnimator.GetCurrentAnimatorStateInfo (0);
		if (info.tagHash == Animator.StringToHash("Flap")) {
			return true;
		} 
		return false;
	}
}
