/*
 * Empty component that SoundPlayer uses to host and cancel voice fade coroutines.
 */
using UnityEngine;

namespace Sound {
  public class VoicePlayer : MonoBehaviour {
  }
}
