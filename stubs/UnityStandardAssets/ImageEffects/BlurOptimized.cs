// A stand-in of the Unity engine (no rendering, no audio device): the blur image effect, a plain behaviour.
namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : UnityEngine.MonoBehaviour
    {
    }
}
