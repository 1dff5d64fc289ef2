/*
 * Handles a command that places a character with a given face at a position, parsing chara id,
 * face id, position id and an immediate flag from args. Both entry points stage the character in
 * charaInfoMapHide, keyed by character id. When the flag is "1" they also hide the message
 * overlay, evict what charaInfoMapShow holds at the same position or for the same character, move
 * every staged entry into charaInfoMapShow and clear the staging map. Process builds the image and
 * plays the reveal, while ProcessAtLoad changes only the maps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ScriptEngine.Structures;
using Utility;

namespace ScriptEngine.Command
{
	/// <summary>
	/// キャラを表示.
	/// </summary>
	public sealed class ShowChara : BaseCharacter , ICommand
	{
		public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
		{
			int chara_id = int.Parse(args[0]);
			int face_id = int.Parse(args[1]);
			int pos_id = int.Parse(args[2]);
			// Only the exact string "1" counts as immediate; any other value leaves the character
			// staged.
			bool is_immediate = (args[3] == "1");

			// すでに同じIDを表示状態の場合は無視
			if (param.charaInfoMapShow.ContainsKey(chara_id)) {
				// A character already shown at the requested position is left alone; one shown
				// elsewhere goes on and is moved, e.g. chara 3 shown at pos 1 and requested at pos
				// 2.
				if (param.charaInfoMapShow[chara_id].posId == pos_id) {
					yield break;
				}
			}

			// おさぼり処理
			// 指定場所にキャラがいた場合は退場
			{
				var remove_items = param.charaInfoMapHide
					.Where (e => e.Value.posId == pos_id)
					.ToList ();
				foreach (var item in remove_items) {
					param.charaInfoMapHide.Remove (item.Key);
				}
			}

			var tuple = CreateCharacterImage(chara_id, face_id, pos_id, param.presentation.imagePanel.transform);
			{
				CharaInfo character_info = tuple.Item2;
				// 同じキャラが表示待ちなら、その画像は使わない
				if (param.charaInfoMapHide.ContainsKey(chara_id)) {
					// The replaced pending image is destroyed so each pending character keeps a
					// single GameObject.
					Destroy(param.charaInfoMapHide[chara_id].instance);
				}
				param.charaInfoMapHide[chara_id] = character_info;
			}

			if (is_immediate) {

				// 会話を非表示にする
				yield return StartCoroutine(
					new HideMessageOverlay().Process(null, param, result)
				);

				// 位置IDが一致するものと、別の位置にいる同じキャラをshowから削除
				foreach (var pair in param.charaInfoMapHide) {
					{
						var remove_items = param.charaInfoMapShow
							.Where (e => e.Value.posId == pair.Value.posId);
						if (remove_items.Any()) {
							param.charaInfoMapShow.Remove (remove_items.First ().Key);
						}
					}
					// Clearing the same character from the show map here keeps the later Add from
					// hitting a duplicate key.
					if (param.charaInfoMapShow.ContainsKey (pair.Key)) {
						Destroy (param.charaInfoMapShow [pair.Key].instance);
						param.charaInfoMapShow.Remove (pair.Key);
					}
				}

				// hideのキャラは即時表示させる
				foreach (var pair in param.charaInfoMapHide) {
					GameObject instance = pair.Value.instance;

					// アニメーションを開始
					Animator animator = instance.GetComponent<Animator>();
					animator.SetTrigger ("Normal");

					CanvasGroup canvas_group = instance.GetComponent<CanvasGroup>();
					Common.SetAlpha (canvas_group, 1.0f);
					instance.name = "CharaImage";
				}

				// アニメーション待ち
				{
					// The fixed 0.5 second wait gives the "Normal" animation time to play before
					// the entries count as shown.
					Coroutine coroutine = StartCoroutine (CoroutineUtil.WaitForSeconds(0.5f));
					yield return coroutine;
				}

				// 表示リストに登録
				foreach (var pair in param.charaInfoMapHide) {
					param.charaInfoMapShow.Add (pair.Key, pair.Value);
				}

				// 非表示リストから削除
				param.charaInfoMapHide.Clear ();
			}

			yield break;
		}

		public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
		{
			int chara_id = int.Parse(args[0]);
			int face_id = int.Parse(args[1]);
			int pos_id = int.Parse(args[2]);
			bool is_immediate = (args[3] == "1");

			// すでに同じIDを表示状態の場合は無視
			if (param.charaInfoMapShow.ContainsKey(chara_id)) {
				if (param.charaInfoMapShow[chara_id].posId == pos_id) {
					return;
				}
			}

			{
				CharaInfo character_info = new CharaInfo ();
				character_info.posId = pos_id;
				character_info.faceId = face_id;
				character_info.updateFaceId = face_id;
				character_info.willRemove = false;
				// Load-time restore records placement only; the entry gets no instance here.
				param.charaInfoMapHide[chara_id] = character_info;
			}
			if (is_immediate) {
				new HideMessageOverlay().ProcessAtLoad (null, param, result);

				// 位置IDが一致するものと、別の位置にいる同じキャラをshowから削除
				foreach (var pair in param.charaInfoMapHide) {
					{
						var remove_items = param.charaInfoMapShow
							.Where (e => e.Value.posId == pair.Value.posId);
						if (remove_items.Any()) {
							param.charaInfoMapShow.Remove (remove_items.First ().Key);
						}
					}
					param.charaInfoMapShow.Remove (pair.Key);
				}

				// 表示リストに登録
				foreach (var pair in param.charaInfoMapHide) {
					param.charaInfoMapShow.Add (pair.Key, pair.Value);
				}

				// 非表示リストから削除
				param.charaInfoMapHide.Clear ();
			}
		}

		public void ProcessAtPostLoad(CommandParameter param)
		{
		}
	}
}
