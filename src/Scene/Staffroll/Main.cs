using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ScriptEngine;
using ScriptEngine.Structures;
using Utility;

namespace Scene.Staffroll
{
    /// <summary>
    /// Scene初期化処理。
    /// </summary>
    public class Main : MonoBehaviour
    {
        /// <summary>
        /// Length of each image fade, in seconds of scaled time.
        /// </summary>
        const float kImageFadeinTime = 10f;
        const string kMsgExtraModeOpenFirstTime = "EXTRAモードがオープンしました。";
        const string kMsgExtraScenario1OpenFirstTime = "EXTRAシナリオ「鬼頭撫彦のリアラ飼育日記Vol.1」がオープンしました。";

        public Text tiaraStaffroll;
        public Image tiaraStaffrollImage;
        public Text autobahnStaffroll;
        public Image autobahnStaffrollImage;
        public Text specialthanksStaffroll;
        public CanvasGroup copyright;
        public CanvasGroup extraOpen;
        public Text extraOpenText;

        public Sprite sprite1_ai1;
        public Sprite sprite2_ai1;
        public Sprite sprite1_ai2;
        public Sprite sprite2_ai2;

        /// <summary>
        /// Handle of the endless scroll coroutine for the current panel, kept so Process can stop
        /// it before starting the next panel.
        /// </summary>
        Coroutine scrollStaffroll;
        /// <summary>
        /// Set once the ending starts; after that, Update stops changing Time.timeScale.
        /// </summary>
        Coroutine endProcess;

        int bgmno;

        /// <summary>
        /// Unlock notices queued in Start and shown one per click in EndProcess.
        /// </summary>
        List<string> extraOpenMessages = new List<string>();

        // Use this for initialization
        void Start()
        {
            // デフォルトはTIARA
            tiaraStaffroll.transform.parent.gameObject.SetActive(true);
            autobahnStaffroll.transform.parent.gameObject.SetActive(false);
            specialthanksStaffroll.transform.parent.gameObject.SetActive(false);

            // Each first-time flag is cleared as its notice is queued, so a later run does not
            // show the notice again.
            if (StaticData.Instance().extraOpenFirstTime)
            {
                StaticData.Instance().extraOpenFirstTime = false;
                extraOpenMessages.Add(kMsgExtraModeOpenFirstTime);
            }

            if (StaticData.Instance().extraScenario1OpenFirstTime)
            {
                StaticData.Instance().extraScenario1OpenFirstTime = false;
                extraOpenMessages.Add(kMsgExtraScenario1OpenFirstTime);
            }

            // For any other lastClearRoot, the inspector sprites stay and bgmno stays 0.
            if (StaticData.Instance().lastClearRoot == 0)
            {
                tiaraStaffrollImage.sprite = sprite1_ai1;
                autobahnStaffrollImage.sprite = sprite2_ai1;
                bgmno = 10;
            }
            else if (StaticData.Instance().lastClearRoot == 1)
            {
                tiaraStaffrollImage.sprite = sprite1_ai2;
                autobahnStaffrollImage.sprite = sprite2_ai2;
                bgmno = 11;
            }

            StartCoroutine(Process());
        }

        // Update is called once per frame
        void Update()
        {
            if (endProcess != null)
                return;

            // Both WaitForSeconds and Time.deltaTime use scaled time, so at 5x a 40-second panel
            // passes in 8 real seconds and still scrolls its full distance.
            if (Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.Return))
            {
                Time.timeScale = 5f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }

        IEnumerator Process()
        {
            SoundPlayer.Instance().PlayBGM(bgmno, 0f, false);

            // The image fades in over the first 10 s and starts fading out at 40 - 10 = 30 s,
            // finishing as the panel switches.
            float wait_time = 40f;
            StartCoroutine(Common.LerpWithTimeCoroutine(
                0f, 1f, kImageFadeinTime,
                (value) =>
                {
                    Common.SetAlpha(tiaraStaffrollImage, value);
                }));

            // 47.5 units per scaled second moves the text 1900 units over the 40-second panel.
            scrollStaffroll = StartCoroutine(ScrollStaffroll(tiaraStaffroll, 47.5f));

            StartCoroutine(CoroutineUtil.WaitForSecondsThenProcess(wait_time - kImageFadeinTime,
                () =>
                {
                    StartCoroutine(Common.LerpWithTimeCoroutine(
                        1f, 0f, kImageFadeinTime,
                        (value) =>
                        {
                            Common.SetAlpha(tiaraStaffrollImage, value);
                        }));
                }));

            yield return new WaitForSeconds(wait_time);

            wait_time = 40f;

            // ScrollStaffroll never ends on its own, so it must be stopped before the next panel
            // starts; panels switch by activating each text's parent.
            StopCoroutine(scrollStaffroll);

            tiaraStaffroll.transform.parent.gameObject.SetActive(false);
            autobahnStaffroll.transform.parent.gameObject.SetActive(true);

            StartCoroutine(Common.LerpWithTimeCoroutine(
                0f, 1f, kImageFadeinTime,
                (value) =>
                {
                    Common.SetAlpha(autobahnStaffrollImage, value);
                }));

            scrollStaffroll = StartCoroutine(ScrollStaffroll(autobahnStaffroll, 41.5f));

            StartCoroutine(CoroutineUtil.WaitForSecondsThenProcess(wait_time - kImageFadeinTime,
                () =>
                {
                    StartCoroutine(Common.LerpWithTimeCoroutine(
                        1f, 0f, kImageFadeinTime,
                        (value) =>
                        {
                            Common.SetAlpha(autobahnStaffrollImage, value);
                        }));
                }));

            yield return new WaitForSeconds(wait_time);

            wait_time = 32f;

            StopCoroutine(scrollStaffroll);

            autobahnStaffroll.transform.parent.gameObject.SetActive(false);
            specialthanksStaffroll.transform.parent.gameObject.SetActive(true);

            // No image on this panel; 50 units per second for 32 s moves the text 1600 units.
            scrollStaffroll = StartCoroutine(ScrollStaffroll(specialthanksStaffroll, 50f));

            yield return new WaitForSeconds(wait_time);

            StopCoroutine(scrollStaffroll);

            specialthanksStaffroll.transform.parent.gameObject.SetActive(false);
            copyright.gameObject.SetActive(true);

            StartCoroutine(Common.LerpWithTimeCoroutine(
                0f, 1f, 5f,
                (value) =>
                {
                    Common.SetAlpha(copyright, value);
                }));

            var audio_source = SoundPlayer.Instance().GetAudioSourceBGM();

            // The predicate is true while no key is pressed this frame and the BGM is still
            // playing.
            yield return StartCoroutine(CoroutineUtil.WaitForCondition(
                () => !Input.anyKeyDown && audio_source.isPlaying));

            endProcess = StartCoroutine(EndProcess());
        }

        /// <summary>
        /// Moves the text up by scroll * deltaTime every frame, with no end condition.
        /// </summary>
        IEnumerator ScrollStaffroll(Text text, float scroll)
        {
            while (true)
            {
                text.rectTransform.anchoredPosition += new Vector2(0, scroll * Time.deltaTime);
                yield return null;
            }
        }

        IEnumerator EndProcess()
        {
            // Restores normal speed, because Update no longer resets it once endProcess is set.
            Time.timeScale = 1f;

            // The 5-second BGM fade and the 5-second wait run together.
            SoundPlayer.Instance().StopBGM(5f);
            yield return new WaitForSeconds(5);

            yield return StartCoroutine(Common.LerpWithTimeCoroutine(
                1f, 0f, 1f,
                (value) =>
                {
                    Common.SetAlpha(copyright, value);
                }));

            if (extraOpenMessages.Any())
            {
                extraOpen.gameObject.SetActive(true);

                StartCoroutine(Common.LerpWithTimeCoroutine(
                    0f, 1f, 1f,
                    (value) =>
                    {
                        Common.SetAlpha(extraOpen, value);
                    }));

                foreach (string msg in extraOpenMessages)
                {
                    Common.PlaySEDecidedIf();
                    extraOpenText.text = msg;

                    // Clears input before each wait so that a press from the previous step does
                    // not count.
                    Input.ResetInputAxes();
                    // The predicate is true until a left click, Space or Return occurs this frame.
                    yield return StartCoroutine(CoroutineUtil.WaitForCondition(
                        () => !(Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))));
                }

                yield return StartCoroutine(Common.LerpWithTimeCoroutine(
                    1f, 0f, 1f,
                    (value) =>
                    {
                        Common.SetAlpha(extraOpen, value);
                    }));

                extraOpen.gameObject.SetActive(false);
            }

            // The Logo level loads whether or not any notices were shown.
            Application.LoadLevel("Logo");
        }
    }
}
