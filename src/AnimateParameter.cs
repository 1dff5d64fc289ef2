/*
 * The values the character animations drive (offset, scale, alpha); Reset puts them back at
 * rest. Smb.Character calls Reset on every state enter.
 */
using UnityEngine;

public class AnimateParameter : MonoBehaviour {
  public Vector2 offset = Vector2.zero;
  public float scale = 1f;
  public float alpha = 1f;

  public void Reset(){
    this.offset = Vector2.zero;
    this.scale = 1f;
    this.alpha = 1f;
  }
}
