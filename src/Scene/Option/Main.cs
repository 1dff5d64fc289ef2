/*
 * Drives the options screen. Start replays the saved SystemData onto the UI by simulating a press
 * on the matching child of each choice row through SelectBehaviour. It also copies each volume
 * level into SelectSoundBehaviour's static fields before lighting either the level buttons or the
 * off switch. Those static fields and SelectBehaviour's current selections are the shared state
 * that Save turns back into SystemData. ToPrevious, ToTitle and GameEnd each lock input with
 * Enable(false) first, so no second press lands while the scene changes.
 */
using UnityEngine;
using UnityEngine.UI;
using ScriptEngine.Structures;
using System.Collections.Generic;

namespace Scene.Option
{
    public class Main : MonoBehaviour
    {
        public float wipeInTime;
        public float wipeOutTime;

        public Sprite background1;
        public Sprite background2;

        public CanvasGroup canvasGroup;

        private void Start()
        {
            SystemData data = Utility.Singleton<StaticData>.Instance().systemData;

            // The stored number is used as a child index. Passing null as the event data makes the
            // press silent, because SelectBehaviour plays the decided sound only when eventData is
            // not null.
            GameObject.Find("/Canvas/Panel/TextSpeedNormal").transform.GetChild(data.textSpeed).GetComponent<SelectBehaviour>().OnPointerDown(null);
            GameObject.Find("/Canvas/Panel/TextSpeedAlready").transform.GetChild(data.textSpeedAlready).GetComponent<SelectBehaviour>().OnPointerDown(null);
            GameObject.Find("/Canvas/Panel/TextSpeedAutoMode").transform.GetChild(data.autoInterval).GetComponent<SelectBehaviour>().OnPointerDown(null);
            GameObject.Find("/Canvas/Panel/SkipSystem").transform.GetChild(data.skipMode).GetComponent<SelectBehaviour>().OnPointerDown(null);
            // The display size row is switched off, so nothing under it can be pressed on this
            // screen.
            GameObject.Find("/Canvas/Panel/DisplaySize").SetActive(false);

            SelectSoundBehaviour.levelBGM = data.levelBGM;
            // A level of 0 lights the off switch instead. Otherwise every child of the row that
            // has UpdateLight gets the level, the off switch included. Level buttons at or below
            // it light up and the off switch goes dark.
            if (data.levelBGM == 0) GameObject.Find("/Canvas/Panel/SoundBGM/Off").GetComponent<SoundOffSwitch>().On();
            else GameObject.Find("/Canvas/Panel/SoundBGM").BroadcastMessage("UpdateLight", data.levelBGM, SendMessageOptions.DontRequireReceiver);

            SelectSoundBehaviour.levelSE = data.levelSE;
            if (data.levelSE == 0) GameObject.Find("/Canvas/Panel/SoundSE/Off").GetComponent<SoundOffSwitch>().On();
            else
            {
                GameObject.Find("/Canvas/Panel/SoundSE").BroadcastMessage("UpdateLight", data.levelSE, SendMessageOptions.DontRequireReceiver);
                GameObject.Find("/Canvas/Panel/SoundSE/Off").GetComponent<SoundOffSwitch>().Off();
            }

            SelectSoundBehaviour.levelVoice = data.levelVoice;
            if (data.levelVoice == 0) GameObject.Find("/Canvas/Panel/SoundVoice/Off").GetComponent<SoundOffSwitch>().On();
            else
            {
                GameObject.Find("/Canvas/Panel/SoundVoice").BroadcastMessage("UpdateLight", data.levelVoice, SendMessageOptions.DontRequireReceiver);
                GameObject.Find("/Canvas/Panel/SoundVoice/Off").GetComponent<SoundOffSwitch>().Off();
            }

            SelectSoundBehaviour.levelSystemSE = data.levelSystemSE;
            if (data.levelSystemSE == 0) GameObject.Find("/Canvas/Panel/SoundSystemSE/Off").GetComponent<SoundOffSwitch>().On();
            else
            {
                GameObject.Find("/Canvas/Panel/SoundSystemSE").BroadcastMessage("UpdateLight", data.levelSystemSE, SendMessageOptions.DontRequireReceiver);
                GameObject.Find("/Canvas/Panel/SoundSystemSE/Off").GetComponent<SoundOffSwitch>().Off();
            }

            GameObject.Find("/Canvas/Panel").GetComponent<Image>().sprite = background2;
        }

        private void Update()
        {
        }

        /// <summary>
        /// Setting both flags stops clicks from reaching any control under the group, not just
        /// their interactive look.
        /// </summary>
        public void Enable(bool enable)
        {
            canvasGroup.interactable = enable;
            canvasGroup.blocksRaycasts = enable;
        }

        public void ToPrevious()
        {
            Enable(false);
            Common.PlaySysSEDecided();

            Scene.Switcher script = GameObject.FindWithTag("SceneManager").GetComponent<Scene.Switcher>();
            script.ChangeScenePrevious(wipeOutTime, wipeInTime, null);

            // Save runs after the scene change is requested and reads the selections still held in
            // the static fields.
            Save();
        }

        public void ToTitle()
        {
            Enable(false);
            Common.PlaySysSEDecided();

            Scene.Switcher script = GameObject.FindWithTag("SceneManager").GetComponent<Scene.Switcher>();
            script.ChangeScene("Title", wipeOutTime, 1.0f, null);

            // All three sound channels are stopped with a 0.5 second argument before the settings
            // are saved.
            Utility.Singleton<SoundPlayer>.Instance().StopBGM(0.5f);
            Utility.Singleton<SoundPlayer>.Instance().StopSEAll(0.5f);
            Utility.Singleton<SoundPlayer>.Instance().StopVoice(0.5f);

            Save();
        }

        public void GameEnd()
        {
            Enable(false);

            Save();
            // Settings are written before Application.Quit, which does nothing when running inside
            // the editor.
            Application.Quit();
        }

        public void ToHomePage()
        {
            Common.PlaySysSEDecided();

            Application.OpenURL("http://homepage.example");
        }

        private void Save()
        {
            // Maps the object name of a selected child back to the number to store: a child named
            // Faster is saved as 3, and ReadAndUnread as 1. A name missing from the table makes
            // the lookup throw KeyNotFoundException.
            Dictionary<string, int> answerTable = new Dictionary<string, int>{
                {"Slow", 0}, {"Slower", 1}, {"Normal", 2}, {"Faster", 3}, {"Fast", 4},
                {"OnlyAlready", 0}, {"ReadAndUnread", 1}
            };

            // Reads each row's current selection, which Start sets by pressing one child per row.
            Accessor.SystemData.SetTextSpeed(answerTable[SelectBehaviour.currentNormal.gameObject.name]);
            Accessor.SystemData.SetTextSpeedAlready(answerTable[SelectBehaviour.currentAlready.gameObject.name]);
            Accessor.SystemData.SetAutoInterval(answerTable[SelectBehaviour.currentAutoMode.gameObject.name]);
            Accessor.SystemData.SetSkipMode(answerTable[SelectBehaviour.currentSkipSystem.gameObject.name]);
            // Volume levels come from the static fields that the level buttons and off switches
            // update on every press.
            Accessor.SystemData.SetVolumeBGM(SelectSoundBehaviour.levelBGM);
            Accessor.SystemData.SetVolumeSE(SelectSoundBehaviour.levelSE);
            Accessor.SystemData.SetVolumeSysSE(SelectSoundBehaviour.levelSystemSE);
            Accessor.SystemData.Save();
        }
    }
}
