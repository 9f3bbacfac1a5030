/*
 * Interaction points for a pool, with a jump board handed out before any other point. The first
 * chicken to ask gets the board, and later requests fall through to the base helper.
 * AIStopUsingBoard frees the board and snaps every parent point back to its stored position. While
 * the board is in use, occupied parents with children glide back to their local origin each frame.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class PoolInteractionHelper : InteractionHelperBase {

	public AIInteractionPoint[] parents;
	public AIInteractionPoint jumpBoard;
	bool jumpBoardInUse = false;
	public float moveSpeed = 5;

	protected override void Start () {
		base.Start();
		// Drops the last available point that has children, so at most one is removed.
		if(availablePoints.Count <= 0)
			return;
		int index = -1;
		for(int i = 0; i < availablePoints.Count; i ++ ){
			if(availablePoints[i].transform.childCount > 0)
				index = i;
		}
		if(index != -1)
			availablePoints.RemoveAt(index);
	}

	protected override bool RegisterAIToHelper(ChickenAI ai){
		return base.RegisterAIToHelper(ai);
	}

	protected override void Update(){
		// The base Update also waits until the board is taken.
		if(!jumpBoardInUse)
			return;
		for(int i = 0; i < parents.Length; i ++ ){
			if(parents[i].beingUsed && parents[i].transform.childCount > 0){
				// With moveSpeed 5 at 60 frames per second, each step closes about 8% of the
				// remaining gap.
				parents[i].transform.localPosition = Vector3.Lerp(parents[i].transform.localPosition, Vector3.zero, moveSpeed * Time.deltaTime);
			}
		}
		base.Update();
	}

	protected override AIInteractionPoint GetPoint(ChickenAI ai){
		if(!jumpBoardInUse){
			jumpBoardInUse = true;
			return jumpBoard;
		}
		return base.GetPoint(ai);
	}

	public AIInteractionPoint JumpBoard(){
		return jumpBoard;
	}

	public override void UpdatePointPositions(){

		for(int i = 0; i < parents.Length; i ++ ){
			parents[i].OnUpdatePosition();
		}

		base.UpdatePointPositions();
	}
	public override void UpdateNextPoint(InteractionPointColChecker collisionChecker){
		for(int i = 0; i < parents.Length; i ++ ){
			parents[i].OnUpdatePosition();
		}
		base.UpdateNextPoint(collisionChecker);
		if(availablePoints.Count > 0){
			int index = -1;
			for(int i = 0; i < availablePoints.Count; i ++ ){
				if(availablePoints[i].transform.childCount > 0)
					index = i;
			}
			if(index != -1)
				availablePoints.RemoveAt(index);
		}

	}

	public void AIStopUsingBoard(){
		for(int i = 0; i < parents.Length; i ++ ){
			parents[i].beingUsed = false;
			parents[i].transform.position = parents[i].thisInteractionPoint;
		}
		jumpBoardInUse = false;
	}

}
