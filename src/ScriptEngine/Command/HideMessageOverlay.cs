/*
 * Fades the message overlay out and records that it is hidden, so that later commands know to fade
 * it back in. Process is a coroutine that waits for the fade to end before it clears
 * param.isShowMessageOverlay. ProcessAtLoad only clears the flag, because nothing is drawn during
 * load replay.
 */
using System.Collections;
using UnityEngine;

namespace ScriptEngine.Command
{
    /// <summary>
    /// メッセージオーバーレイを隠すコマンドです
    /// </summary>
    public sealed class HideMessageOverlay : Base, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            if (param.presentation.messageOverlay == null)
            {
                yield break;
            }

            var canvas_group = param.presentation.messageOverlay.GetComponent<CanvasGroup>();

            // When the overlay is already hidden there is nothing to fade, so the choice and
            // background commands can call this one without checking first.
            if (!param.isShowMessageOverlay)
            {
                yield break;
            }

            // Skipping shortens the fade to 0.1 seconds instead of the configured fade time.
            float duration = param.isSkipText ? 0.1f : Utility.Singleton<ConfigAccessor>.Instance().Get().messageOverlayFadeTime;

            yield return StartCoroutine(Common.LerpWithTimeCoroutine(1.0f, 0.0f, duration, 
                (value) => { Common.SetAlpha(canvas_group, value); }));

            // The flag is cleared only after the fade finishes; if the overlay object is missing,
            // the flag is left as it was.
            param.isShowMessageOverlay = false;

            yield break;
        }

        /// <summary>
        /// processを実行します(ロード用)
        /// </summary>
        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            param.isShowMessageOverlay = false;
        }
    }
}
