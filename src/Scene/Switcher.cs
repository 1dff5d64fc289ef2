/*
 * Persistent fade controller for scene changes. A transition fades a panel to opaque and runs the
 * caller's callback. It then records the scene being left, loads the new one and runs per-scene
 * hooks before and after fading back in. The hooks wake objects in the new scene by name through
 * SendMessage.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

namespace Scene {
    public class Switcher : MonoBehaviour {
        const float kFadeTime = 1.00f;

        GameObject panel;
        /// <summary>
        /// Static, so it survives scene loads; ChangeScenePrevious reads it.
        /// </summary>
        public static string previousScene = null;

        public void Awake() {
            panel = gameObject.transform.Find("SceneManagerCanvas/Panel").gameObject;
            panel.SetActive(false);
            // Keeps this object alive across LoadLevel, because the transition coroutine has to
            // keep running after the scene is replaced.
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Returns true for as long as the panel is visible, that is, during any transition or
        /// WipeIn.
        /// </summary>
        public bool IsFade() {
            return panel.activeSelf;
        }

        public void ChangeScene(string newScene, float outSecond = kFadeTime, float inSecond = kFadeTime, Action callback = null) {
            StartCoroutine(_ChangeScene(newScene, outSecond, inSecond, callback));
        }

        public void ChangeScenePrevious(float outSecond = kFadeTime, float inSecond = kFadeTime, Action callback = null) {
            if(string.IsNullOrEmpty(previousScene)) {
                Debug.LogError("直前のシーン情報がありません。");
                return;
            }
            StartCoroutine(_ChangeScene(previousScene, outSecond, inSecond, callback));
        }

        IEnumerator _ChangeScene(string newScene, float outSecond, float inSecond, Action callback = null) {
            panel.SetActive(true);
            var image = panel.GetComponent<Image>();

            yield return StartCoroutine(Common.LerpWithTimeCoroutine(0.0f, 1.0f, outSecond, (float value) => Common.SetAlpha(image, value)));
            if(callback != null) callback();

            // Recorded before loading, so it holds the scene being left.
            previousScene = Application.loadedLevelName;
            Application.LoadLevel(newScene);
            // Lets one frame pass before the hooks below look up objects in the loaded scene.
            yield return null;

            OnReadyNewSceneBeforeFadeIn(newScene);

            yield return StartCoroutine(Common.LerpWithTimeCoroutine(1.0f, 0.0f, inSecond, (float value) => Common.SetAlpha(image, value)));
            panel.SetActive(false);

            OnReadyNewSceneAfterFadeIn(newScene);
        }

        /// <summary>
        /// Only fades the panel from opaque to clear; the caller must run it with StartCoroutine.
        /// </summary>
        public IEnumerator WipeIn(float second, Action callback = null) {
            panel.SetActive(true);
            var image = panel.GetComponent<Image>();

            yield return StartCoroutine(Common.LerpWithTimeCoroutine(1.0f, 0.0f, second, (float value) => Common.SetAlpha(image, value)));
            panel.SetActive(false);

            if(callback != null) callback();
        }

        /// <summary>
        /// Only Scenario does anything before the fade-in; each object named here must exist in the
        /// new scene.
        /// </summary>
        void OnReadyNewSceneBeforeFadeIn(string newScene) {
            switch(newScene) {
                case "Logo":
                break;
                case "Title":
                break;
                case "Scenario":
                GameObject.Find("MainScript").SendMessage("OnReadySceneBeforeFadein");
                break;
                case "Option":
                break;
                case "SaveLoad":
                break;
                case "Extra":
                break;
            }
        }

        /// <summary>
        /// After the fade-in, input on each scene's MainScript is re-enabled. Scenario instead
        /// enables the UI_Interaction object and then resumes the ScriptEngine.
        /// </summary>
        void OnReadyNewSceneAfterFadeIn(string newScene) {
            switch(newScene) {
                case "Logo":
                break;
                case "Title":
                GameObject.Find("MainScript").SendMessage("Enable", true);
                break;
                case "Scenario":
                GameObject.FindWithTag("UI_Interaction").SendMessage("Enable", true);
                //スクリプトの実行を再開する
                GameObject.Find("ScriptEngine").SendMessage("InterruptCommand", false);
                break;
                case "Option":
                GameObject.Find("MainScript").SendMessage("Enable", true);
                break;
                case "Extra":
                GameObject.Find("MainScript").SendMessage("Enable", true);
                break;
                case "SaveLoad":
                GameObject.Find("MainScript").SendMessage("Enable", true);
                break;
            }
        }
    }
}
