/*
 * Runs the off switch of a volume row. A press sets the row's level to 0 in SelectSoundBehaviour's
 * static field and in systemData, has the SoundPlayer apply the volume, and darkens the row's
 * level buttons. The switch sits at 0.4 alpha while off and at 0.9 when hovered or lit. A lit
 * switch ignores hover and presses.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scene.Option
{
    public class SoundOffSwitch : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {
        bool isLight = false;
        const float mouseoverAlpha = 0.9f;
        const float selectedAlpha = 0.9f;
        const float unselectedAlpha = 0.4f;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (isLight) return;

            Common.SetAlpha(GetComponent<Image>(), mouseoverAlpha);
            Common.PlaySysSESelected();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (isLight) return;

            Common.SetAlpha(GetComponent<Image>(), unselectedAlpha);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (isLight) return;

            // A parent name that is not listed skips the volume change but still darkens the row
            // and lights the switch.
            switch (transform.parent.name)
            {
                case ("SoundBGM"):
                    SelectSoundBehaviour.levelBGM = 0;
                    Utility.Singleton<StaticData>.Instance().systemData.levelBGM = 0;
                    Utility.Singleton<SoundPlayer>.Instance().SetVolumeBGM(Accessor.SystemData.GetVolumeBGM());
                    break;
                case ("SoundSE"):
                    SelectSoundBehaviour.levelSE = 0;
                    Utility.Singleton<StaticData>.Instance().systemData.levelSE = 0;
                    Utility.Singleton<SoundPlayer>.Instance().SetVolumeSE(Accessor.SystemData.GetVolumeSE());
                    break;
                case ("SoundVoice"):
                    SelectSoundBehaviour.levelVoice = 0;
                    Utility.Singleton<StaticData>.Instance().systemData.levelVoice = 0;
                    Utility.Singleton<SoundPlayer>.Instance().SetVolumeVoice(Accessor.SystemData.GetVolumeVoice());
                    break;
                case ("SoundSystemSE"):
                    SelectSoundBehaviour.levelSystemSE = 0;
                    Utility.Singleton<StaticData>.Instance().systemData.levelSystemSE = 0;
                    Utility.Singleton<SoundPlayer>.Instance().SetVolumeSysSE(Accessor.SystemData.GetVolumeSysSE());
                    break;
            }

            // The switch is itself under the parent, so this broadcast also runs its own
            // UpdateLight and turns it off. On must come after the broadcast to leave the switch
            // lit.
            transform.parent.BroadcastMessage("UpdateLight", 0, SendMessageOptions.DontRequireReceiver);
            On();

            if (eventData != null) Common.PlaySysSEDecided();
        }

        public void Off()
        {
            isLight = false;
            Common.SetAlpha(GetComponent<Image>(), unselectedAlpha);
        }

        public void On()
        {
            isLight = true;
            Common.SetAlpha(GetComponent<Image>(), selectedAlpha);
        }

        /// <summary>
        /// Any level broadcast through the row darkens the switch, including a nonzero level from a
        /// level button.
        /// </summary>
        public void UpdateLight(int currentLevel)
        {
            Off();
        }
    }
}
