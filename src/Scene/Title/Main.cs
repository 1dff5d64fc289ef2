using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Utility;
using UnityStandardAssets.ImageEffects;

namespace Scene.Title {
    public class Main : MonoBehaviour {
        public float blurTime = 5.0f;
        public float wipeInTime;
        public float wipeOutTime;
        public CanvasGroup mainCanvasGroup;
        public Transform gear1;
        public Transform gear2;
        public Transform gear3;
        public Transform gear4;
        public Transform gear5;
        public Transform gear6;
        public Transform gear7;
        public Transform gear8;
        public float gear1Speed;
        public float gear2Speed;
        public float gear3Speed;
        public float gear4Speed;
        public float gear5Speed;
        public float gear6Speed;
        public float gear7Speed;
        public float gear8Speed;
        public GameObject extra;
        public RectTransform titleImage;
        public CanvasGroup buttonCanvasGroup;
        public RectTransform buttonParentRectTransform;
        public BlurOptimized blurOptimized;

        void Start() {
            Singleton<SoundPlayer>.Instance().PlayBGM((int)SoundPlayer.BGM.TITLE, 0.5f, true);

            var e = GameObject.FindWithTag("ScriptEngine");
            if(e != null) GameObject.Destroy(e);
            if(Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CLEAR_AI1_ROOT) ||
                Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CLEAR_AI2_ROOT)) {
                extra.GetComponent<Image>().SetAlpha(1.0f);
                extra.GetComponent<Button>().interactable = true;
            }

            if(Switcher.previousScene == "Logo") {
                StartCoroutine(AnimateProcess());
            } else {
                ImmediateReadyProcess();
            }
        }

        public void Enable(bool enable) {
            mainCanvasGroup.interactable = enable;
            mainCanvasGroup.blocksRaycasts = enable;
        }

        IEnumerator AnimateProcess() {
            Camera.main.GetComponent<DisplayFollowMouse>().enabled = false;
            GameObject.Destroy(blurOptimized);
            yield return StartCoroutine(CoroutineUtil.WaitForCondition(() =>
                !(Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.Return))
            ));
            Camera.main.GetComponent<DisplayFollowMouse>().enabled = true;

            yield return StartCoroutine(Common.LerpWithTimeCoroutine(0.0f, 1.0f, 1.0f, t => {
                titleImage.anchoredPosition = new Vector2(Mathf.SmoothStep(0.0f, -56.0f, t), 0.0f);
                var s = Mathf.SmoothStep(1.0f, 0.8f, t);
                titleImage.localScale = new Vector2(s, s);
                titleImage.localEulerAngles = new Vector2(0.0f, Mathf.SmoothStep(0.0f, -20.0f, t));
                buttonCanvasGroup.SetAlpha(t);
                buttonParentRectTransform.localEulerAngles = new Vector2(0.0f, Mathf.SmoothStep(0.0f, 20.0f, t));
                buttonParentRectTransform.anchoredPosition = new Vector2(Mathf.SmoothStep(0.0f, 188.0f, t), buttonParentRectTransform.anchoredPosition.y);
            }, null));

            buttonCanvasGroup.blocksRaycasts = true;
        }

        void ImmediateReadyProcess() {
            GameObject.Destroy(blurOptimized);
            titleImage.anchoredPosition = new Vector2(-56.0f, 0.0f);
            var s = 0.8f;
            titleImage.localScale = new Vector2(s, s);
            titleImage.localEulerAngles = new Vector2(0.0f, -20.0f);
            buttonCanvasGroup.SetAlpha(1.0f);
            buttonParentRectTransform.localEulerAngles = new Vector2(0.0f, 20.0f);
            buttonParentRectTransform.anchoredPosition = new Vector2(188.0f, buttonParentRectTransform.anchoredPosition.y);
            buttonCanvasGroup.blocksRaycasts = true;
        }

        public void TitleToScenario() {
            Enable(false);
            var sw = GameObject.FindWithTag("SceneManager").GetComponent<Switcher>();
            sw.ChangeScene("Scenario", wipeOutTime, wipeInTime);
            Common.PlaySysSEDecided();
            //曲を変えるまでのつなぎ
            Singleton<SoundPlayer>.Instance().StopBGM(0.5f);
        }

        public void TitleToQuit() {
            Application.Quit();
        }

        public void TitleToOption() {
            Enable(false);
            var sw = GameObject.FindWithTag("SceneManager").GetComponent<Switcher>();
            sw.ChangeScene("Option", wipeOutTime, wipeInTime);
            Common.PlaySysSEDecided();
        }

        public void TitleToExtra() {
            Enable(false);
            var sw = GameObject.FindWithTag("SceneManager").GetComponent<Switcher>();
            sw.ChangeScene("Extra", wipeOutTime, wipeInTime);
            Common.PlaySysSEDecided();
        }

        public void TitleToLoad() {
            Enable(false);
            Singleton<StaticData>.Instance().isSaveScene = false;
            var sw = GameObject.FindWithTag("SceneManager").GetComponent<Switcher>();
            sw.ChangeScene("SaveLoad", wipeOutTime, wipeInTime);
            Common.PlaySysSEDecided();
        }

        void Update() {
#if !UNITY_EDITOR
            if(Input.GetKey(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) {
			    Application.Quit();
            }
#endif
            gear1.Rotate(new Vector3(0.0f, 0.0f, gear1Speed * Time.deltaTime));
            gear2.Rotate(new Vector3(0.0f, 0.0f, gear2Speed * Time.deltaTime));
            gear3.Rotate(new Vector3(0.0f, 0.0f, gear3Speed * Time.deltaTime));
            gear4.Rotate(new Vector3(0.0f, 0.0f, gear4Speed * Time.deltaTime));
            gear5.Rotate(new Vector3(0.0f, 0.0f, gear5Speed * Time.deltaTime));
            gear6.Rotate(new Vector3(0.0f, 0.0f, gear6Speed * Time.deltaTime));
            gear7.Rotate(new Vector3(0.0f, 0.0f, gear7Speed * Time.deltaTime));
            gear8.Rotate(new Vector3(0.0f, 0.0f, gear8Speed * Time.deltaTime));
        }
    }
}
