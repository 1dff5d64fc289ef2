/*
 * Runs one level button of a volume row. Each button takes its level from its object name. The
 * row's chosen level lives in a static field shared by all the buttons, SoundOffSwitch and
 * Option.Main. A press stores the level in that field and in systemData, has the SoundPlayer apply
 * the volume, then broadcasts UpdateLight through the row so every button at or below the level
 * lights.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scene.Option
{
    public class SelectSoundBehaviour : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {
        bool isLight = false;
        public static int levelBGM;
        public static int levelSE;
        public static int levelVoice;
        public static int levelSystemSE;
        int ownLevel;

        private void Awake()
        {
            // A name such as volume3 gives level 3; a name that leaves no digits makes
            // Convert.ToInt32 throw.
            ownLevel = System.Convert.ToInt32(this.gameObject.name.Replace("volume", string.Empty));
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            switch (transform.parent.name)
            {
                case ("SoundBGM"):
                    // The button that matches the current level gives no hover feedback.
                    if (levelBGM == ownLevel) return;
                    break;
                case ("SoundSE"):
                    if (levelSE == ownLevel) return;
                    break;
                case ("SoundVoice"):
                    if (levelVoice == ownLevel) return;
                    break;
                case ("SoundSystemSE"):
                    if (levelSystemSE == ownLevel) return;
                    break;
            }

            // Hover inverts the lit state: a lit button goes dark and an unlit one goes bright
            // until the pointer leaves.
            Common.SetAlpha(GetComponent<Image>(), isLight ? 0.0f : 1.0f);
            Common.PlaySysSESelected();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Common.SetAlpha(GetComponent<Image>(), isLight ? 1.0f : 0.0f);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            switch (transform.parent.name)
            {
                case ("SoundBGM"):
                    if (levelBGM == ownLevel) return;
                    levelBGM = ownLevel;
                    Utility.Singleton<StaticData>.Instance().systemData.levelBGM = levelBGM;
                    Utility.Singleton<SoundPlayer>.Instance().SetVolumeBGM(Accessor.SystemData.GetVolumeBGM());
                    break;
                case ("SoundSE"):
                    if (levelSE == ownLevel) return;
                    levelSE = ownLevel;
                    Utility.Singleton<StaticData>.Instance().systemData.levelSE = levelSE;
                    Utility.Singleton<SoundPlayer>.Instance().SetVolumeSE(Accessor.SystemData.GetVolumeSE());
                    break;
                case ("SoundVoice"):
                    if (levelVoice == ownLevel) return;
                    levelVoice = ownLevel;
                    Utility.Singleton<StaticData>.Instance().systemData.levelVoice = levelVoice;
                    Utility.Singleton<SoundPlayer>.Instance().SetVolumeVoice(Accessor.SystemData.GetVolumeVoice());
                    break;
                case ("SoundSystemSE"):
                    if (levelSystemSE == ownLevel) return;
                    levelSystemSE = ownLevel;
                    Utility.Singleton<StaticData>.Instance().systemData.levelSystemSE = levelSystemSE;
                    Utility.Singleton<SoundPlayer>.Instance().SetVolumeSysSE(Accessor.SystemData.GetVolumeSysSE());
                    break;
            }

            // The broadcast reaches the parent and all its children, so the off switch also
            // receives UpdateLight and turns itself dark.
            transform.parent.BroadcastMessage("UpdateLight", ownLevel, SendMessageOptions.DontRequireReceiver);

            if (eventData != null) Common.PlaySysSEDecided();
        }

        private void Off()
        {
            isLight = false;
            Common.SetAlpha(GetComponent<Image>(), 0.0f);
        }

        private void On()
        {
            isLight = true;
            Common.SetAlpha(GetComponent<Image>(), 1.0f);
        }

        /// <summary>
        /// At level 3 in a row of five, the buttons for levels 1 to 3 light and 4 and 5 go dark;
        /// level 0 darkens them all.
        /// </summary>
        public void UpdateLight(int currentLevel)
        {
            if (ownLevel <= currentLevel) On();
            else Off();
        }
    }
}
