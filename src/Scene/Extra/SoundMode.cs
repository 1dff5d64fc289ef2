/*
 * Runs the sound test page. It collects the spectrum bars and drives their heights from the
 * playing BGM. It stops the selected track when leaving or switching pages, and hands input
 * between itself and Top. Track selection lives in SoundModeBGMName, which starts SoundAnalyse on
 * its own MonoBehaviour and calls ResetAnalyse when a track is deselected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Utility;


namespace Scene.Extra
{
    public class SoundMode : MonoBehaviour
    {
        public Top topScript;
        public Animator animatorSoundMode;

        /// <summary>
        /// Filled once in Start, in the hierarchy order of the children of "AnalyseBar";
        /// SoundAnalyse maps bar i to spectrum bin 12 + 4i.
        /// </summary>
        List<RectTransform> bars = new List<RectTransform>();


        void Start()
        {
            foreach (RectTransform bar in transform.Find("AnalyseBar"))
            {
                bars.Add(bar);
                bar.sizeDelta = bar.sizeDelta.yy(0);
            }
        }

        public void CallbackEnterAnimationStart()
        {
            // Sibling index 4 places this layout above the siblings before it; each bar is reset
            // with yy(0) so values from a previous visit don't show during the entry.
            transform.SetSiblingIndex(4);
            foreach (var bar in bars)
            {
                bar.sizeDelta = bar.sizeDelta.yy(0);
            }
        }


        public void CallbackEnterAnimationEnd()
        {
            Enable(true);
            animatorSoundMode.gameObject.SetActive(false);
        }

        public void CallbackLeaveAnimationEnd()
        {
            topScript.Enable(true);

            gameObject.SetActive(false);
        }

        public void Enable(bool enable)
        {
            var cg = GetComponent<CanvasGroup>();
            cg.interactable = enable;
            cg.blocksRaycasts = enable;
        }

        public void ToPrevious()
        {
            // Stops the selected track's coroutines through its Stop, then clears the static
            // selection, since Stop itself leaves selected set.
            if (SoundModeBGMName.selected)
                {
                    SoundModeBGMName.selected.Stop();
                    SoundModeBGMName.selected = null;
                }
                Common.PlaySysSEDecided();
                // Restores the music that Main.Start began, since Top.ToSoundMode stopped it.
                Utility.Singleton<SoundPlayer>.Instance().PlayBGM(6, 0.5f, true);
                Enable(false);
                var animator = GetComponent<Animator>();

                animator.Play("Leave");
        }

        public void ChangeSoundMode()
        {
            if (SoundModeBGMName.selected)
            {
                SoundModeBGMName.selected.Stop();
                SoundModeBGMName.selected = null;
            }
            // StopBGM fades out whatever track was playing before the page switch.
            Utility.Singleton<SoundPlayer>.Instance().StopBGM(.5f);
            Common.PlaySysSEDecided();
            Enable(false);
            animatorSoundMode.gameObject.SetActive(true);
            animatorSoundMode.Play("Enter");
        }

        public void ResetAnalyse()
        {
            foreach (var bar in bars)
                {
                    bar.sizeDelta = bar.sizeDelta.yy(0);
                }
        }

        public IEnumerator SoundAnalyse()
        {
            // Waits one frame so the PlayBGM call made in the same tap has run before isPlaying is
            // checked; if the source still isn't playing, the loop never runs and the bars stay as
            // they are.
            yield return null;
            var audio_source = Utility.Singleton<SoundPlayer>.Instance().GetAudioSourceBGM();

            // 64 is the smallest length GetSpectrumData accepts; with bins 12 + 4i, indexes stay
            // in range for at most 13 bars (bar 12 reads bin 60).
            var num_sample = 64;
            var samples = new float[num_sample];

            while (audio_source.isPlaying)
            {
                audio_source.GetSpectrumData(samples, 0, FFTWindow.BlackmanHarris);
                var i = 0;
                foreach (var bar in bars)
                {
                    // For example, a bin value of 0.005 gives 150, while 0.02 gives 600 and is
                    // clamped to 350.
                    bar.sizeDelta = bar.sizeDelta.yy(Mathf.Clamp(samples[12 + i++ * 4] * 30000, 0f, 350f));
                }
                // Five yields per pass, so the bars update every fifth frame.
                yield return null;
                yield return null;
                yield return null;
                yield return null;
                yield return null;
            }
        }
    }
}  // namespace scene.extra
