/*
 * Builds a scaled copy of race stats from a level multiplier. Non-AI chickens get a fixed -0.15
 * offset and AI chickens get none. For example, multiplier 0.5 turns a non-AI maxForce of 10 into
 * 10 + (5 - 0.15) = 14.85. Time to top speed is clamped to 0.5 to 1.4.
 */
using UnityEngine;

public class RaceAIStats : AIStats {

	public float forceTweaker;
	public float speedTweaker;
	public float timeToReachTweaker;
	
	public float accTweak;

	public RaceAIStats SetStats(float multiplyer, bool isAI){
		bool lucky = false;
		if(isAI) {
			lucky = Random.Range(0, 10) > 8;
		}
		float tweaker = lucky ? 0.15f : -0.15f;
		if(isAI)
			tweaker = 0;
		RaceAIStats newStats = new RaceAIStats();
		newStats.maxForce =maxForce + (maxForce * multiplyer + tweaker);
		newStats.currentSpeed = currentSpeed + (currentSpeed * multiplyer + tweaker);
		newStats.timeToReachTargetSpeed = timeToReachTargetSpeed - (timeToReachTargetSpeed * (multiplyer/2) + tweaker);
		newStats.timeToReachTargetSpeed = Mathf.Clamp(newStats.timeToReachTargetSpeed,0.5f,1.4f);
		newStats.maxAcceleration = maxAcceleration + (maxAcceleration * multiplyer + tweaker) * accTweak;
		return newStats;
	}
}
