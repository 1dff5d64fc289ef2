/*
 * Empty component that SoundPlayer uses to host its sound-effect fade coroutines.
 */
using UnityEngine;

namespace Sound {
  public class SEPlayer : MonoBehaviour {
  };
}
