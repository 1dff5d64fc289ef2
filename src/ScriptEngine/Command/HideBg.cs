/*
 * Fades out the tagged background object after hiding the message overlay, then clears its sprite
 * or texture so it stays empty. ProcessAtLoad skips the fade; it only hides the overlay and sets
 * reservedBgId to -1.
 */
using System.Collections;
using ScriptEngine.Structures;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace ScriptEngine.Command
{
    public sealed class HideBg : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            var background = GameObject.FindWithTag("SEngine_Background");
            if( background == null )
                yield break;

            yield return StartCoroutine(new HideMessageOverlay().Process(null, param, null));

            // While skipping text, the configured charaFadeTimeSkip is used and args[0] is not
            // parsed. Otherwise args[0] is parsed with the invariant culture, so "0.5" reads the
            // same on any locale.
            float duration = param.isSkipText ? Utility.Singleton<ConfigAccessor>.Instance().Get().charaFadeTimeSkip : float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture);
            var image = background.GetComponent<Image>();
            var raw_image = background.GetComponent<RawImage>();
            // An Image on the object takes precedence, and the RawImage is faded only when there
            // is no Image; in both cases alpha runs from 1 to 0 over the duration.
            if( image != null ){
                yield return StartCoroutine(Common.LerpWithTimeCoroutine(1f, 0f, duration, (t)=>{ Common.SetAlpha(image, t); }));
                image.sprite = null;
            }else{
                yield return StartCoroutine(Common.LerpWithTimeCoroutine(1f, 0f, duration, (t)=>{ Common.SetAlpha(raw_image, t); }));
                raw_image.texture = null;
            }
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            var overlay = new HideMessageOverlay();
            overlay.ProcessAtLoad(null, param, null);

            param.reservedBgId = -1;
        }
    }
}
