/*
 * Boots the logo scene. Awake makes sure the system settings are in the shared StaticData and sets
 * the frame rate. Start then runs a coroutine that plays a sound and keeps the SoundPlayer object
 * alive across scene loads. It waits for the wipe-in, holds for waitSecond, and asks the Switcher
 * to move to the Title scene.
 */
using UnityEngine;
using System.Collections;

namespace Scene.Logo
{
    public class Main : MonoBehaviour
    {
        public float wipeInTime;
        public float wipeOutTime;
        /// <summary>
        /// Seconds the logo stays on screen after the wipe-in finishes and before the change to
        /// Title is requested.
        /// </summary>
        public float waitSecond;

        void Awake()
        {
            // The file is read only when no earlier scene has filled systemData, so coming back
            // here keeps the settings already in memory.
            if (Utility.Singleton<StaticData>.Instance().systemData == null)
            {
                Utility.Singleton<StaticData>.Instance().systemData = Persistent.LoadSystemFile();
            }

            QualitySettings.vSyncCount = 0;	// 垂直同期をOFF
            Application.targetFrameRate = 60; // フレームレートを60fpsに設定
        }

        private void Start()
        {
            StartCoroutine(process());
        }

        private IEnumerator process()
        {
            Utility.Singleton<SoundPlayer>.Instance().PlaySE(0, false);

            // Kept alive so sound started here, and the volume settings applied to it, carry on
            // into the next scene.
            DontDestroyOnLoad(GameObject.Find("/SoundPlayer"));

            Scene.Switcher script = GameObject.FindWithTag("SceneManager").GetComponent<Scene.Switcher>();
            // Waiting on the nested coroutine makes the waitSecond pause start only after the
            // wipe-in ends.
            yield return StartCoroutine(script.WipeIn(wipeInTime, null));	// WipeInを開始し、終了までwaitする
            yield return new WaitForSeconds(waitSecond);
            script.ChangeScene("Title", wipeOutTime, 1.0f, null);
        }
    }
}
