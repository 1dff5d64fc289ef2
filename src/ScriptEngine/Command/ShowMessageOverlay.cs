/*
 * Fades the message overlay's CanvasGroup from alpha 0 to 1 and then sets isShowMessageOverlay; it
 * does nothing without an overlay or when the flag is already set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ScriptEngine.Structures;
using Utility;

namespace ScriptEngine.Command
{
	public sealed class ShowMessageOverlay : Base, ICommand
	{
		public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
		{
			if (param.presentation.messageOverlay == null) {
				yield break;
			}

			if(param.isShowMessageOverlay) {
				yield break;
			}

			var canvas_group = param.presentation.messageOverlay.GetComponent<CanvasGroup>();
			// Skip mode uses a fixed 0.1 second fade instead of the configured
			// messageOverlayFadeTime.
			var duration = param.isSkipText ? 0.1f : Singleton<ConfigAccessor>.Instance().Get().messageOverlayFadeTime;
			yield return StartCoroutine (Common.LerpWithTimeCoroutine (0.0f, 1.0f, duration, (float value) => {
				Common.SetAlpha (canvas_group, value);
			}, null));

			// The flag is set only after the fade finishes.
			param.isShowMessageOverlay = true;
		}

		public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
		{
			param.isShowMessageOverlay = true;
		}
	}
}
