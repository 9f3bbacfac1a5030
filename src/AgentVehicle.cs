/*
 * Combines weighted steering behaviours into one force for a movement manager. Initialize stores
 * the behaviours and hands each the manager's Rigidbody; one whose name contains "Arrive" is kept
 * for speed tuning. GenerateSteeringForce adds active behaviours in list order until the manager's
 * maxForce is used up, so earlier behaviours win. It runs at most once per 0.03 s of game time and
 * returns zero in between. Behaviours are otherwise looked up by exact name to change weight or
 * toggle them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AgentVehicle<T> : IVehicle<T> where T : class, IMovementManager{
    T IVehicle<T>.myManager {
        get {
            return myManager;
        }
    }

    private T myManager;
    private List<IMovement <T>> movements = new List<IMovement<T>>();
	private Vector3 steeringForce = Vector3.zero;

    private float updateTime = 0.03f;
    private float timeOfLastUpdate;
    private Arrive _arrive;

    public void Initialize(T manager, IMovement<T>[] behaviours){
        myManager = manager;
		movements.AddRange(behaviours);
        for(int i = 0; i < movements.Count; i++) {
            movements[i].Initialize(myManager.myRigidbody, myManager);
            // SetMinArriveSpeed depends on this match; the last matching behaviour is the one
            // kept.
            if(movements[i].Name.Contains("Arrive")) {
                _arrive = movements[i] as Arrive;
            }
        }
    }

    public void SetMinArriveSpeed(float speed) {
        _arrive.minSpeed = speed;
    }
	
	public Vector3 GenerateSteeringForce(){
        Vector3 force = Vector3.zero;
		steeringForce = Vector3.zero;

        // Between updates it returns zero, so CalculateForce adds no acceleration on that step; a
        // timeOfLastUpdate of 0 means no update has run yet.
        if(TimeOfDay.TotalTimeInSeconds - timeOfLastUpdate < updateTime && timeOfLastUpdate != 0) {
            return Vector3.zero;
        }

        timeOfLastUpdate = TimeOfDay.TotalTimeInSeconds;

		for(int i=0; i<movements.Count; i++){
			if(!movements[i].IsActive){
				continue;
			}

			force = movements[i].GenerateMovementVector() * movements[i].Weight;
			
			if(!AccumulateForce(force)){
				return steeringForce;
			}
		}
		
		return steeringForce;
	}
	
	private IMovement<T> FindBehaviour(string name){
		for(int i=0; i<movements.Count; i++){
            if(movements[i].Name == name){
				return movements[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns false once the budget is spent. Example with maxForce 2: after (1.5, 0, 0), a force
	/// of magnitude 1 has 0.5 left, so only 0.5 is added along its direction.
	/// </summary>
	private bool AccumulateForce(Vector3 toAdd){
		float currentForceMagnitude = steeringForce.magnitude;
		float remainingForcePossible = myManager.Stats.maxForce - currentForceMagnitude;
		
		if(remainingForcePossible <= 0){
            timeOfLastUpdate = TimeOfDay.TotalTimeInSeconds;
            return false;
        }
		
		float toAdd_Magnitude = toAdd.magnitude;
		if(toAdd_Magnitude < remainingForcePossible){
            steeringForce += toAdd;
        } else {
            steeringForce += Vector3.Normalize(toAdd) * remainingForcePossible;
        }

		return true;
	}
	
	public void SetSteeringBehaviourWeight(string name, float weight){
		FindBehaviour(name).Weight = weight;
	}

    public void SetSteeringBehaviourWeight(string name, float weight, float chanceToCheck) {
        FindBehaviour(name).Weight = weight;
        (FindBehaviour(name) as SteeringBehaviourBase).chanceToCheck = chanceToCheck;
    }

	/// <summary>
	/// The desired velocity points away from the target at maxForce magnitude; subtracting the
	/// current velocity gives the needed change. The seek versions point the other way.
	/// </summary>
	public Vector3 GenerateFleeVector(Transform target){
        var desiredVelocity = (myManager.myRigidbody.position - target.position ).normalized * myManager.Stats.maxForce;
        return desiredVelocity - myManager.velocity;

    }

    public Vector3 GenerateSeekVector(Transform seekTarget) {
        var desiredVelocity = (seekTarget.position - myManager.myRigidbody.position).normalized * myManager.Stats.maxForce;
        return desiredVelocity - myManager.velocity;

    }

    public Vector3 GenerateSeekVector(Vector3 point) {
        var desiredVelocity = (point - myManager.myRigidbody.position).normalized * myManager.Stats.maxForce;
        return desiredVelocity - myManager.velocity;
    }

    public void ToggleSteeringBehaviour(string name, bool on) {
        IMovement<T> s = FindBehaviour(name);
        // Unknown names are ignored here, unlike SetSteeringBehaviourWeight.
        if(s == null) return;

        s.IsActive = on;
    }
}
