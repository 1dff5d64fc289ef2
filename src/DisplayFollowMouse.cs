/*
 * Moves its object a little after the mouse: the mouse's offset from the screen centre, scaled
 * by amount, is eased toward each frame from where the object started.
 */
using UnityEngine;

public class DisplayFollowMouse : MonoBehaviour {
  public float amount = 0.02f;
  public float ease = 0.1f;

  private Vector3 startPosition;

  void Start(){
    this.startPosition = transform.localPosition;
  }

  void Update(){
    var target = new Vector3(
      this.startPosition.x + (Input.mousePosition.x - Screen.width / 2f) * this.amount,
      this.startPosition.y + (Input.mousePosition.y - Screen.height / 2f) * this.amount,
      this.startPosition.z);
    transform.localPosition = Vector3.Lerp(transform.localPosition, target, this.ease);
  }
}
