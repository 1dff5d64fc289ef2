/*
 * Picks which ScriptEngine object the scenario scene uses and starts it in the right mode. Every
 * object tagged ScriptEngine is kept across scene loads. One whose first child is inactive counts
 * as prepared from an earlier visit; when such an object exists, the active one is destroyed and
 * the prepared one is shown and reattached to the main camera. OnReadySceneBeforeFadein then calls
 * the engine's not-first or first entry point depending on that choice, telling the first whether
 * the previous scene was SaveLoad with the save flag cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ScriptEngine;
using ScriptEngine.Structures;
using Utility;

namespace Scene.Scenario
{
    /// <summary>
    /// Scene初期化処理。
    /// </summary>
    public class Main : MonoBehaviour
    {
        /// <summary>
        /// True when a prepared engine is reused; this selects the entry point in
        /// OnReadySceneBeforeFadein.
        /// </summary>
        bool alreadyStart = false;
        bool isLoad = false;

        public Canvas mainCanvas;
        public Canvas systemCanvas;

        GameObject scriptEngine;

        // 初期化処理。
        void Awake()
        {
            GameObject myScriptEngine = null;
            GameObject preparedScriptEngine = null;
            // An engine whose first child is inactive is the prepared one; among several active
            // engines, the last one found is kept.
            foreach (var item in GameObject.FindGameObjectsWithTag("ScriptEngine"))
            {
                DontDestroyOnLoad(item);
                GameObject child = item.transform.GetChild(0).gameObject;
                if (!child.activeSelf)
                { // Inactive中なら次回用意しておいたオブジェクト
                    preparedScriptEngine = item;
                    continue;
                }

                myScriptEngine = item;
            }

            if (preparedScriptEngine != null)
            { // 次回用に用意されているScriptEngineが存在するなら
                // Only one engine remains: the newly loaded one is destroyed and the prepared one
                // is used instead.
                Destroy(myScriptEngine);
                scriptEngine = preparedScriptEngine;
                alreadyStart = true;

                // ScriptEngineを表示する
                scriptEngine.GetComponent<ScriptEngine.Engine>().SetActive(true);

                // 共通キャンバスにカメラを割り当てる
                scriptEngine.transform.Find("ImageCanvas").GetComponent<Canvas>().worldCamera = Camera.main;
                scriptEngine.transform.Find("OverlayCanvas").GetComponent<Canvas>().worldCamera = Camera.main;
                scriptEngine.transform.Find("InteractionCanvas").GetComponent<Canvas>().worldCamera = Camera.main;

                // フルスクリーン状態が変わっていた場合
                if (Interaction.enableFullScreenAtLast != Screen.fullScreen)
                {
                    Interaction.enableFullScreenAtLast = Screen.fullScreen;

                    // オブジェクトを真逆に配置したい
                    foreach (var message in GameObject.FindGameObjectsWithTag("SEngine_MessageRuby"))
                    {
                        RectTransform rectTransform = message.GetComponent<Text>().rectTransform;

                        float height = message.GetComponent<Ruby>().currentLine * 0.77f;
                        rectTransform.anchoredPosition = rectTransform.anchoredPosition.ay(Screen.fullScreen ? height : -height);
                    }
                }
            }
            else
            {
                scriptEngine = myScriptEngine;
                alreadyStart = false;

                // 最初からフルスクリーンで起動している対策
                Interaction.enableFullScreenAtLast = Screen.fullScreen;
            }
        }

        // Use this for initialization
        void Start()
        {

        }

        public void OnReadySceneBeforeFadein()
        {
            if (alreadyStart)
            { // 既に起動している（Sceneの切り替わり時）
                scriptEngine.GetComponent<ScriptEngine.Engine>().OnReadySceneNotFirst();
            }
            else
            { // まだ起動していない（初起動時）

                // True only for a first start right after the SaveLoad scene when Interaction's
                // load handler cleared the save flag.
                bool isSaveLoad = (!alreadyStart && Switcher.previousScene == "SaveLoad" && !StaticData.Instance().isSaveScene);
                scriptEngine.GetComponent<ScriptEngine.Engine>().OnReadySceneAtFirst(isSaveLoad);
            }
        }
    }
}
