/*
 * Base for one movement contribution of an AI. It holds the AI and rigidbody given at
 * initialization, an on/off flag, a weight and a name. By default it produces a zero vector that
 * subclasses replace. currentVelocity reads the rigidbody, so Initalize must run first.
 */
using UnityEngine;

public class MovementBase<E> : MonoBehaviour, IMovement<E>
{
    protected E myAI;
	Rigidbody _rigi;
    public bool isActive;

    protected Vector3 desiredVelocity = Vector3.zero;
	public Vector3 currentVelocity{get{return _rigi.velocity;}}
	public float weighting = 1;

    protected string nameID = string.Empty;

    public bool IsActive
    {
        get
        {
            return isActive;
        }

        set
        {
            isActive = value;
        }
    }

    public float Weight
    {
        get
        {
            return weighting;
        }

        set
        {
            weighting = value;
        }
    }

    public string Name
    {
        get
        {
            return nameID;
        }

        set
        {
            nameID = value;
        }
    }


    public virtual void Initalize(Rigidbody rigi, E _myAI){
		myAI = _myAI;
		_rigi = rigi;
	}

    /// <summary>
    /// Forwards to the virtual Initalize, so overrides also run when called through the interface.
    /// </summary>
    void IMovement<E>.Initialize(Rigidbody rigi, E manager)
    {
        Initalize(rigi, manager);
    }
    public virtual Vector3 GenerateMovementVector(){
		return Vector3.zero;
	}
}
