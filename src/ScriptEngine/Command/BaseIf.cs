/*
 * Base for choice commands. If writes one message into each button child of target and fades the
 * group up to 0.6 alpha, with input blocked during the fade. The fade uses the configured time, or
 * zero when text is skipped. It then waits each frame until param.selectedIdIfButton becomes
 * nonzero, showing the backlog when asked. The chosen id is appended to param.resultIf before the
 * buttons fade out and are deactivated.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace ScriptEngine.Command
{
	public abstract class BaseIf : Base
	{
		// 選択肢ボタンの最終的な濃さ
		private const float kButtonAlpha = 0.6F;

		protected BaseIf()
		{
		}

		protected System.Collections.IEnumerator If(string[] messages, GameObject target, ScriptEngine.Structures.CommandParameter param)
		{
			// ボタンを活性化
			target.SetActive(true);
			var i = 0;
			foreach (var elm in target.transform)
			{
				var t = ((Transform)elm).GetComponent<Button>().GetComponentInChildren<UnityEngine.UI.Text>();
				// messages needs at least as many entries as target has children, or the index
				// runs past the end.
				t.text = messages[i++];
			}

			// ボタン入力中の誤動作を防ぐ
			var canvasGroup = target.GetComponent<CanvasGroup>();
			// Clicks are blocked until the fade-in ends, so no choice is taken while the buttons
			// are still fading.
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;

			// ボタン選択肢表示演出
			var duration = param.isSkipText ? 0f : Singleton<ConfigAccessor>.Instance().Get().ifButtonFadeTime;
			yield return StartCoroutine(Common.LerpWithTimeCoroutine(0F, kButtonAlpha, duration, (t) => canvasGroup.SetAlpha(t)));
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;

			// 入力待ち
			while (param.selectedIdIfButton == 0)
			{
				if(param.isInterruptCommand)
				{
					yield return StartCoroutine(CoroutineUtil.WaitForCondition(() => param.isInterruptCommand));
				}
				// バックログの要求があれば表示する
				if (param.isShowBacklog)
				{
					yield return StartCoroutine(ShowMessageBacklog(param));
				}
				yield return null;
			}
			// A selection of 0 reads as no choice, so only nonzero button ids end the wait.
			param.resultIf.Add(param.selectedIdIfButton);
			
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;

			// ボタンを非活性化
			yield return StartCoroutine(Common.LerpWithTimeCoroutine(kButtonAlpha, 0F, duration, (value) => canvasGroup.SetAlpha(value)));
			target.SetActive(false);
		}
	}
}
