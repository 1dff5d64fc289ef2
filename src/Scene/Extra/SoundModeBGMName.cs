/*
 * Makes each track label a toggle. Hovering highlights it, and a tap plays the BGM numbered by the
 * object's name and starts progress and spectrum coroutines. Tapping the same label again stops
 * it. The selection and both coroutine handles are static, so all labels share one selected track;
 * switching stops the previous label's coroutines on that label before this one takes over.
 * CheckSoundProgress clears the selection when playback ends by itself, and Move slides a label
 * back to x 0 after a delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utility;


namespace Scene.Extra
{
    public class SoundModeBGMName : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {
        const float fadeTime = 0.7f;
        /// <summary>
        /// Only the RGB is used; Progress sets alpha each frame, 0.8 at the line's start and 0.05
        /// at its end, both scaled by the fade value.
        /// </summary>
        static readonly Color lineColor = new Color(0.3607843f, 0.1490196f, 1f, 0f);
        /// <summary>
        /// Only x is taken: the line runs from -80 to 220 at the label's own y.
        /// </summary>
        static readonly Vector3 startPosition = new Vector3(-80f, 0, 0);
        static readonly Vector3 endPosition = new Vector3(220f, 0, 0);
        /// <summary>
        /// The one label shared by every instance as the current track; null when nothing is
        /// selected.
        /// </summary>
        public static SoundModeBGMName selected;

        public LineRenderer lineRenderer;

        SoundMode parentScript;
        /// <summary>
        /// Shared by all labels and started on the label that is selected at that moment, so other
        /// code stops them through selected.StopCoroutine, since a coroutine is stopped on the
        /// MonoBehaviour that started it.
        /// </summary>
        static Coroutine progressCoroutine;
        static Coroutine analyseCoroutine;


        public void Start()
        {
            // Needs a SoundMode on this object or a parent; SoundAnalyse and ResetAnalyse are
            // reached through it.
            parentScript = GetComponentInParent<SoundMode>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The selected label keeps the hover color it had when tapped, so hover changes are
            // skipped for it.
            if (selected == this)
            {
                return;
            }
            GetComponent<Text>().color = new Color(0.2078431f, 0.2392157f, 0.854902f);
            Common.PlaySysSESelected();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (selected == this)
            {
                return;
            }
            GetComponent<Text>().color = new Color(0, 0, 0);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A second tap on the playing label stops its coroutines, fades the BGM out, turns the
            // label black, clears the selection and resets the bars.
            if (selected == this)
            {
                if (progressCoroutine != null)
                {
                    StopCoroutine(progressCoroutine);
                    progressCoroutine = null;
                }
                if (analyseCoroutine != null)
                {
                    StopCoroutine(analyseCoroutine);
                    analyseCoroutine = null;
                }
                Utility.Singleton<SoundPlayer>.Instance().StopBGM(0.5f);
                GetComponent<Text>().color = new Color(0, 0, 0);
                selected = null;
                parentScript.ResetAnalyse();
            }
            else
            {
                // These coroutines belong to the previously selected label, so they are stopped
                // through it rather than through this one.
                if (selected != null)
                {
                    if (progressCoroutine != null)
                    {
                        selected.StopCoroutine(progressCoroutine);
                        progressCoroutine = null;
                    }
                    if (analyseCoroutine != null)
                    {
                        selected.StopCoroutine(analyseCoroutine);
                        analyseCoroutine = null;
                    }
                    selected.GetComponent<Text>().color = new Color(0, 0, 0);
                }
                selected = this;
                //name = "BGM01"とかの形
                var intName = int.Parse(gameObject.name.Replace("BGM", string.Empty));
                Utility.Singleton<SoundPlayer>.Instance().PlayBGM(intName, 0.5f, false);
                // Both coroutines run on this label, which is now selected, so later stops go
                // through selected.
                progressCoroutine = StartCoroutine(CheckSoundProgress());
                analyseCoroutine = StartCoroutine(parentScript.SoundAnalyse());
            }
        }

        /// <summary>
        /// Called by SoundMode on the selected label. It stops the shared coroutines through
        /// selected, resets the position with xx(0), and leaves clearing selected to the caller.
        /// </summary>
        public void Stop() {
            if (progressCoroutine != null)
            {
                selected.StopCoroutine(progressCoroutine);
                progressCoroutine = null;
            }
            if (analyseCoroutine != null)
            {
                selected.StopCoroutine(analyseCoroutine);
                analyseCoroutine = null;
            }
            transform.localPosition = transform.localPosition.xx(0);
            GetComponent<Text>().color = new Color(0, 0, 0);
        }

        /// <summary>
        /// After waiting fadeTime, eases the label's x toward target with SmoothDamp (smooth time
        /// 0.4 s) until the speed falls to 1 unit per second or less, then snaps to target. The
        /// do-while always takes one step, so a label already at target finishes after one frame.
        /// </summary>
        public IEnumerator Move(float target)
        {
            yield return new WaitForSeconds(fadeTime);
            var velocity = 0f;
            do
            {
                var newX = Mathf.SmoothDamp(transform.localPosition.x, target, ref velocity, 0.4f);
                transform.localPosition = transform.localPosition.xx(newX);
                yield return null;
            } while (Mathf.Abs(velocity) > 1f);
            transform.localPosition = transform.localPosition.xx(target);
        }


        public IEnumerator CheckSoundProgress()
        {
            // One frame lets the PlayBGM from the same tap start before isPlaying is polled.
            yield return null;
            var audio_source = Utility.Singleton<SoundPlayer>.Instance().GetAudioSourceBGM();

            while (audio_source.isPlaying)
            {
                yield return null;
            }
            // Playback ended on its own: the label slides back, turns black and clears the
            // selection, so the next tap on it plays the track again.
            StartCoroutine(Move(0f));
			GetComponent<Text>().color = new Color(0, 0, 0);
			selected = null;
        }

        public IEnumerator Progress(bool isReset)
        {
            // The reset path only fades the line out over fadeTime and leaves its positions alone.
            if (isReset)
            {
                yield return StartCoroutine(Common.LerpWithTimeCoroutine(1, 0, fadeTime, t => {
                    var start_color = lineColor;
                    start_color.a = 0.8f * t;
                    var end_color = lineColor;
                    end_color.a = 0.05f * t;
                    lineRenderer.SetColors(start_color, end_color);
                }));
                yield break;
            }

            yield return null;

            var audio_source = Utility.Singleton<SoundPlayer>.Instance().GetAudioSourceBGM();

            // Waits for playback, so the timer starts with the sound rather than with the call.
            while (!audio_source.isPlaying)
            {
                yield return null;
            }
            var new_y = transform.localPosition.y;

            // Both endpoints use the label's current y, applied with ay; only x comes from the
            // static positions.
            Vector3 initial_start_position = ((Vector2)startPosition).ay(new_y);
            Vector3 initial_end_position = ((Vector2)endPosition).ay(new_y);


            lineRenderer.SetPosition(0, initial_start_position);
            lineRenderer.SetPosition(1, initial_end_position);

            StartCoroutine(Common.LerpWithTimeCoroutine(0f, 1f, fadeTime, t => {
                var start_color = lineColor;
                start_color.a = 0.8f * t;
                var end_color = lineColor;
                end_color.a = 0.05f * t;
                lineRenderer.SetColors(start_color, end_color);
            }));

            // Uses timeSinceLevelLoad, so the line follows scaled game time rather than the
            // AudioSource's own position.
            var start_time = Time.timeSinceLevelLoad;
            var length = audio_source.clip.length;
            while ((Time.timeSinceLevelLoad - start_time) < length)
            {
                var elapsed = Time.timeSinceLevelLoad - start_time;
                // The end point moves back toward the start as the clip plays; for a 120 s clip at
                // 30 s, t is 0.25 and x is 220 + (-80 - 220) × 0.25 = 145.
                var new_end = Vector3.Lerp(initial_end_position, initial_start_position, elapsed / length);
                lineRenderer.SetPosition(1, new_end);
                yield return null;
            }
            StartCoroutine(Move(0));
            GetComponent<Text>().color = new Color(0, 0, 0);
        }
    }
}  // namespace scene.extra
