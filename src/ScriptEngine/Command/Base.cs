/*
 * Shared base for script commands. It runs coroutines on the Engine component of the object tagged
 * ScriptEngine and provides the message backlog view. ShowMessageBacklog fades the backlog overlay
 * in while fading the message overlay and text out. It then shows the current page each frame
 * until param.isShowBacklog is cleared, fades back to the saved alphas and calls callbackAtClose.
 * With no backlog target or an empty log, it clears isClick and isShowBacklog and returns at once.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ScriptEngine.Structures;
using Utility;

namespace ScriptEngine.Command
{
	public abstract class Base : Object
	{
		protected Base()
		{
		}

		// コルーチンを開始する
		protected Coroutine StartCoroutine(System.Collections.IEnumerator routine)
		{
			// The tagged object is looked up again on every call, so it must exist and carry an
			// Engine component whenever a command starts a coroutine.
			var obj = GameObject.FindWithTag ("ScriptEngine");
			return obj.GetComponent<Engine>().StartCoroutine(routine);
		}

		/* メッセージログ表示中の演出 */
		private const float kMessageBacklogFadeInTime = 0.2F; // ログ表示時のフェードにかかる時間
		private const float kBacklogOverlayAlpha = 0.9F; // ログ表示時に被せる黒の濃さ
		protected System.Collections.IEnumerator ShowMessageBacklog(CommandParameter param)
		{
			// バックログ表示先が定義されていないと何もしない
			if (null == param.presentation.messageBacklog) {
				param.isClick = false;
				param.isShowBacklog = false;
				yield break;
			}

			// 使用するコンポーネントの取得
			var backlog = param.presentation.messageBacklog.GetComponent<Text>();
			var messageOverlayCanvasGroup = param.presentation.messageOverlay.GetComponent<CanvasGroup>();
			var backlogOverlayCanvasGroup = param.presentation.messageOverlayBacklog.GetComponent<CanvasGroup>();
			var messageText = param.presentation.message.GetComponent<Text>();
			var childMessageText = messageText.GetComponentsInChildren<Text>();

			// バックログ保持内容が空ならバックログ表示しない
			if (!param.backlogInfo.log.Any()) {
				param.isClick = false;
				param.isShowBacklog = false;
				yield break;
			}
			backlogOverlayCanvasGroup.blocksRaycasts = true;
			
			// 表示内容の初期化
			var max_page = param.backlogInfo.log.Count() - 1;
			// The view opens on the newest entry: with 5 log entries, max_page is 4.
			backlog.text = param.backlogInfo.log[max_page];

			// メッセージオーバーレイ内のテキストは徐々に消す
			var defaultOverlayAlpha = messageOverlayCanvasGroup.alpha;
			// The starting alphas are saved so the closing fade restores exactly these values, not
			// full opacity.
			var defaultTextAlpha = messageText.color.a;
			// The fade-in is started but not awaited, so the wait loop below already runs during
			// the 0.2-second fade.
			StartCoroutine (Common.LerpWithTimeCoroutine (0f, 1f, kMessageBacklogFadeInTime, 
				(t) => {
					// overlay
					backlogOverlayCanvasGroup.SetAlpha(t);
					messageOverlayCanvasGroup.SetAlpha(Mathf.Lerp(defaultOverlayAlpha, 0f, t));
					// text
					var a = Mathf.Lerp(defaultTextAlpha, 0f, t);
					messageText.SetAlpha(a);
					foreach (var elm in childMessageText) {
						elm.SetAlpha(a);
					}
				}
				)
			);
			
			// 操作待ち
			while (param.isShowBacklog)
			{
				// currentPage is re-read every frame, so whatever changes the page also updates
				// the shown text without calling back here.
				backlog.text = param.backlogInfo.log[param.backlogInfo.currentPage];
				yield return null;
			}
			
			// バックログ消去演出
			yield return StartCoroutine (Common.LerpWithTimeCoroutine (0f, 1f, kMessageBacklogFadeInTime,
				(t) => {
					// overlay
					backlogOverlayCanvasGroup.SetAlpha(1f - t);
					messageOverlayCanvasGroup.SetAlpha(Mathf.Lerp(0f, defaultOverlayAlpha, t));
					// text
					var a = Mathf.Lerp(0f, defaultTextAlpha, t);
					messageText.SetAlpha(a);
					foreach (var elm in childMessageText) {
						elm.SetAlpha(a);
					}
				},
				() => {
					// isClick is cleared here as well, so the input that closed the backlog is not
					// also taken as a message click.
					param.isClick = false;
					param.backlogInfo.callbackAtClose(); // コールバック実行
				}
				)
			);
		}
	}
}
