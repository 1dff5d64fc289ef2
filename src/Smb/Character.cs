/*
 * Animator state behaviour: entering a state it is attached to calls Reset on the object's
 * AnimateParameter, which must be present.
 */
using UnityEngine;

namespace Smb{
  public class Character : StateMachineBehaviour {
    override public void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ){
      animator.gameObject.GetComponent<AnimateParameter>().Reset();
    }

    override public void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ){
    }
  }
}
