/*
 * Animator state behaviour that reports entering and leaving its state to StateManager's enter and
 * exit callbacks, tagged with stateID, and counts nested entries so that only the outermost entry
 * and exit are reported.
 */
using UnityEngine;

public class DORRATECStateController : StateMachineBehaviour
{
    public DORRATECState stateID;
    private int stateLevels = 0;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Only the enter that takes the count from 0 to 1 is reported. A second overlapping enter
        // (count 2) stays silent, and its exit is passed over because the count is not yet back at
        // 1.
        stateLevels++;
        if (stateLevels == 1)
        {
            Debug.Log(string.Format("STATE ENTER: <color=#1874cd>{0}</color>", stateID));
            StateManager.Instance.OnStateEnterCallback?.Invoke(stateID);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateLevels == 1)
        {
            Debug.Log(string.Format("STATE Exit: <color=#8b0a50>{0}</color>", stateID));
            StateManager.Instance.OnStateExitCallback.Invoke(stateID);
        }
        stateLevels--;
    }
}
