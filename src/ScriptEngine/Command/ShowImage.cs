/*
 * Shows a CG image by id at an x/y offset with a show-animation id, recording an ImageInfo in
 * imageInfoHide. When the immediate flag is "1", Process hides the message overlay, instantiates
 * every staged image under the image panel, starts each one's reveal, waits for all reveals, then
 * moves the staged list into imageInfoShow. ProcessAtLoad only moves entries between the lists,
 * and ProcessAtPostLoad creates the GameObjects for every shown image.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ScriptEngine.Structures;
using Utility;

namespace ScriptEngine.Command
{
	/// <summary>
	/// CGを表示.
	/// </summary>
	public sealed class ShowImage : Base , ICommand
	{
		public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
		{
			int image_id = int.Parse(args[0]);
			// Offsets are parsed with the invariant culture so "12.5" reads the same on every
			// locale.
			float ofsx = float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture);
			float ofsy = float.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture);
			int show_anime_id = int.Parse(args[3]);
			bool is_immediate = (args[4] == "1");

			// 配置情報を登録
			{
				ImageInfo image_info = new ImageInfo ();
				image_info.instance = null;
				image_info.imageId = image_id;
				image_info.showAnimeId = show_anime_id;
				image_info.willRemove = false;
				image_info.ofsx = ofsx;
				image_info.ofsy = ofsy;
				param.imageInfoHide.Add (image_info);
			}

			if (is_immediate) {
				// 会話を非表示にする
				yield return StartCoroutine (
					new HideMessageOverlay ().Process (null, param, result)
				);

				List<Coroutine> coroutines = new List<Coroutine> ();
				List<Image> fadein_images = new List<Image> ();
				foreach (var info in param.imageInfoHide) {
					var instance = (GameObject)Instantiate (Resources.Load ("prefab/Image"));

					// 管理変数に登録
					info.instance = instance;

					// 親を設定
					instance.transform.SetParent(param.presentation.imagePanel.transform);
					instance.transform.localPosition = Vector3.zero;
					instance.transform.localScale = Vector3.one;
					var background_cnt = GameObject.FindWithTag ("SEngine_Background") == null ? 0 : 1;
					// New images go above the background and every shown character and image: with
					// a background, two shown characters and one shown image, the index is 1 + 2 +
					// 1 = 4.
					instance.transform.SetSiblingIndex (background_cnt + param.charaInfoMapShow.Count + param.imageInfoShow.Count);

					Image image = instance.GetComponent<Image> ();
					image.sprite = Parameter.GetImageById (info.imageId);

					var rt = image.rectTransform;
					// The rect takes the sprite's native pixel size, and the offset becomes the
					// anchored position.
					rt.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
					rt.anchoredPosition = new Vector2(info.ofsx, info.ofsy);

					Animator animator = instance.GetComponent<Animator>();
					switch ((Parameter.CharacterShowAnime)info.showAnimeId) {
					case Parameter.CharacterShowAnime.FadeIn:
						// Fade-in images are gathered and faded together by one lerp after the
						// loop rather than each on its own.
						fadein_images.Add (image);
						break;
					case Parameter.CharacterShowAnime.Immediate:
						Common.SetAlpha (image, 1.0f);
						// Immediate images are fully visible at once but still add a 0.5 second
						// wait.
						Coroutine immediate_wait = StartCoroutine (CoroutineUtil.WaitForSeconds (0.5f));
						coroutines.Add (immediate_wait);
						break;
					default:
						Common.SetAlpha (image, 1.0f);
						// Any other id fires the Animator trigger whose name is the enum member's
						// name.
						animator.SetTrigger ((Parameter.CharacterShowAnime)info.showAnimeId + "");
						// Yielding one frame lets the Animator take the trigger before its state
						// is polled.
						yield return null;

						Coroutine coroutine = StartCoroutine (
							CoroutineUtil.WaitForCondition (() => !animator.GetCurrentAnimatorStateInfo (0).IsName ("Idle"))
						);
						coroutines.Add (coroutine);
						break;
					}

				}

				if (fadein_images.Any ()) {
					// Skip mode uses the configured charaFadeTimeSkip in place of charaFadeTime.
					var duration = param.isSkipText ?
						Singleton<ConfigAccessor>.Instance ().Get ().charaFadeTimeSkip :
						Singleton<ConfigAccessor>.Instance ().Get ().charaFadeTime;
					Coroutine chara_fadein = StartCoroutine (
						Common.LerpWithTimeCoroutine (0.0f, 1.0f, duration, value => {
							foreach (var image in fadein_images) {
								Common.SetAlpha (image, value);
							}
						}, null)
					);
					coroutines.Add (chara_fadein);
				}

				// All reveal coroutines already run side by side, so yielding them in turn ends
				// when the slowest one is done.
				foreach (var coroutine in coroutines) {
					yield return coroutine;
				}

				// 表示リストに登録
				param.imageInfoShow.AddRange (param.imageInfoHide);

				// 非表示リストから削除
				param.imageInfoHide.Clear ();
			}


			yield break;
		}

		public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
		{
			int image_id = int.Parse(args[0]);
			float ofsx = float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture);
			float ofsy = float.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture);
			int show_anime_id = int.Parse(args[3]);
			bool is_immediate = (args[4] == "1");

			// 配置情報を登録
			{
				ImageInfo image_info = new ImageInfo ();
				image_info.instance = null;
				image_info.imageId = image_id;
				image_info.showAnimeId = show_anime_id;
				image_info.willRemove = false;
				image_info.ofsx = ofsx;
				image_info.ofsy = ofsy;
				param.imageInfoHide.Add (image_info);
			}

			if (is_immediate) {
				// 会話を非表示にする
				new HideMessageOverlay().ProcessAtLoad(null, param, result);

				// 表示リストに登録
				param.imageInfoShow.AddRange (param.imageInfoHide);

				// 非表示リストから削除
				param.imageInfoHide.Clear ();
			}
		}

		public void ProcessAtPostLoad(CommandParameter param)
		{
			// Restored images appear at full alpha with no reveal animation.
			foreach (var info in param.imageInfoShow) {
				var instance = (GameObject)Instantiate (Resources.Load ("prefab/Image"));

				// 管理変数に登録
				info.instance = instance;

				// 親を設定
				instance.transform.SetParent(param.presentation.imagePanel.transform);
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localScale = Vector3.one;
				var background_cnt = GameObject.FindWithTag ("SEngine_Background") == null ? 0 : 1;
				// Every restored image is given the same index, computed from the full
				// imageInfoShow count.
				instance.transform.SetSiblingIndex (background_cnt + param.charaInfoMapShow.Count + param.imageInfoShow.Count);

				Image image = instance.GetComponent<Image> ();
				image.sprite = Parameter.GetImageById (info.imageId);
				Common.SetAlpha (image, 1.0f);

				var rt = image.rectTransform;
				rt.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
				rt.anchoredPosition = new Vector2(info.ofsx, info.ofsy);
			}
		}
	}
}
