using UnityEngine;

public class StateMachiene
{
    // Reference to the current state.
    public IState CurrentState { get;private set; }
    private IState previousState;
    private ChickenAI myAI;
    // Initializes the state machine with a starting state.
    public void InitFSM(IState startState, ChickenAI _myAI)
    {
        myAI = _myAI;
        ChangeState(startState);
    }

    // Transition to a new state.
    public void ChangeState(IState newState)
    {
        if (newState == null)
        {
            return;
        }

        previousState = CurrentState;
        
        // Perform cleanup actions in previous state
        if (previousState != null)
        {
            previousState.EndState(myAI);
        }

        CurrentState = newState;

        // Perform start actions in current state
        newState.StartState(myAI);
    }

    // State machine is updated from MonoBehaviour Update(), so pass it along to the current state
    public void UpdateFSM()
    {
        if (CurrentState != null)
        {
            CurrentState.TickState(myAI);
        }
    }
}
