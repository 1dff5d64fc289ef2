/*
 * Unlocks up to three sound test tracks from system flags when the page wakes, by finding labels
 * BGM07 to BGM09 under the sibling "BGMName" node.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scene.Extra
{
    public class SoundModeOpener : MonoBehaviour
    {
        void Awake()
        {
            // Each flag is checked on its own, so any mix of the three can be unlocked; a missing
            // child makes Find return null, and the next line would then throw.
            if (Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.SOUND_OPEN_1)) { //サウンドモード07
                Transform BGM = transform.parent.Find("BGMName/BGM07");
                CanvasGroup cg = BGM.GetComponent<CanvasGroup>();
                // Enabling interaction and raycasts lets SoundModeBGMName receive taps, and the
                // opaque black matches the color SoundModeBGMName gives an unselected label.
                cg.interactable = true;
                cg.blocksRaycasts = true;
                BGM.GetComponent<Text>().color = new Color(0, 0, 0, 1);
            }

            if (Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.SOUND_OPEN_2)) { //サウンドモード08
                Transform BGM = transform.parent.Find("BGMName/BGM08");
                CanvasGroup cg = BGM.GetComponent<CanvasGroup>();
                cg.interactable = true;
                cg.blocksRaycasts = true;
                BGM.GetComponent<Text>().color = new Color(0, 0, 0, 1);
            }
            if (Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.SOUND_OPEN_3)) { //サウンドモード09
                Transform BGM = transform.parent.Find("BGMName/BGM09");
                CanvasGroup cg = BGM.GetComponent<CanvasGroup>();
                cg.interactable = true;
                cg.blocksRaycasts = true;
                BGM.GetComponent<Text>().color = new Color(0, 0, 0, 1);
            }
        }   
    }
}  // namespace scene.extra
