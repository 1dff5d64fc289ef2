/*
 * Drives a BGMPlayer.State each frame by forwarding Unity's Update to it when one is assigned.
 */
using UnityEngine;

public class BGMPlayerState : MonoBehaviour {

  public BGMPlayer.State state;

  public void Update(){
    if(state != null){
      state.update();
    }
  }
}
