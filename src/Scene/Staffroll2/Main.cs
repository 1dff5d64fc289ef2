/*
 * Plays a short slide sequence. It starts BGM number 9 and shows four sprites from the array in
 * order with quarter-second fades. If StaticData's first-time flag was set, it then shows a
 * one-time unlock notice that waits for a key, and finally asks the SceneManager's Switcher to
 * change to the Extra scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utility;

namespace Scene.Staffroll2
{
    /// <summary>
    /// Scene初期化処理。
    /// </summary>
    public class Main : MonoBehaviour
    {
        /// <summary>
        /// Every image fade lasts a quarter second.
        /// </summary>
        private const float kImageFadeinTime = 0.25f;
        private const string kMsgExtraScenario2OpenFirstTime = "EXTRAシナリオ「AIと撫彦の昼と夜」が\nオープンしました。";

        public CanvasGroup copyright;
        public CanvasGroup extraOpen;
        public Text extraOpenText;
        /// <summary>
        /// Must hold at least four sprites, because Process uses indices 0 to 3.
        /// </summary>
        public Sprite[] sprites;
        public Image image;

        Coroutine endProcess;

        List<string> extraOpenMessages = new List<string>();

        void Start()
        {
            // The flag is cleared as the notice is queued, so the notice appears only once.
            if (StaticData.Instance().extraScenario2OpenFirstTime)
            {
                StaticData.Instance().extraScenario2OpenFirstTime = false;
                extraOpenMessages.Add(kMsgExtraScenario2OpenFirstTime);
            }

            StartCoroutine(Process());
        }

        private IEnumerator Process()
        {
            // Timeline: a 2 s wait, then three slides of 0.25 + 1.5 + 0.25 s and a last slide of
            // 0.25 + 6 + 0.25 s, 14.5 s in all before any notice.
            image.sprite = sprites[0];

            SoundPlayer.Instance().PlayBGM(9, 0f, false);
            yield return new WaitForSeconds(2);

            // Each fade is awaited, so the steps run strictly in sequence.
            yield return StartCoroutine(Common.LerpWithTimeCoroutine(
                0f, 1f, kImageFadeinTime, t => { Common.SetAlpha(image, t); }));
            yield return new WaitForSeconds(1.5f);
            yield return StartCoroutine(Common.LerpWithTimeCoroutine(
                1f, 0f, kImageFadeinTime, t => { Common.SetAlpha(image, t); }));

            image.sprite = sprites[1];
            yield return StartCoroutine(Common.LerpWithTimeCoroutine(
                0f, 1f, kImageFadeinTime, t => { Common.SetAlpha(image, t); }));
            yield return new WaitForSeconds(1.5f);
            yield return StartCoroutine(Common.LerpWithTimeCoroutine(
                1f, 0f, kImageFadeinTime, t => { Common.SetAlpha(image, t); }));

            image.sprite = sprites[2];
            yield return StartCoroutine(Common.LerpWithTimeCoroutine(
                0f, 1f, kImageFadeinTime, t => { Common.SetAlpha(image, t); }));
            yield return new WaitForSeconds(1.5f);
            yield return StartCoroutine(Common.LerpWithTimeCoroutine(
                1f, 0f, kImageFadeinTime, t => { Common.SetAlpha(image, t); }));

            image.sprite = sprites[3];
            yield return StartCoroutine(Common.LerpWithTimeCoroutine(
                0f, 1f, kImageFadeinTime, t => { Common.SetAlpha(image, t); }));
            yield return new WaitForSeconds(6f);

            yield return StartCoroutine(Common.LerpWithTimeCoroutine(
                1f, 0f, kImageFadeinTime, t => { Common.SetAlpha(image, t); }));

            // Notices use the same fade and click-to-advance loop as the staff roll, except that
            // any key press advances here.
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

                    Input.ResetInputAxes();
                    // The predicate is true until any key is pressed this frame.
                    yield return StartCoroutine(CoroutineUtil.WaitForCondition(
                        () => !Input.anyKeyDown));
                }

                yield return StartCoroutine(Common.LerpWithTimeCoroutine(
                    1f, 0f, 1f,
                    (value) =>
                    {
                        Common.SetAlpha(extraOpen, value);
                    }));

                extraOpen.gameObject.SetActive(false);
            }

            // No action is passed; uses the same 1-second fade arguments as the scenario's scene
            // changes.
            GameObject.FindWithTag("SceneManager").GetComponent<Switcher>().ChangeScene("Extra", 1f, 1f, null);
        }


    }
}
