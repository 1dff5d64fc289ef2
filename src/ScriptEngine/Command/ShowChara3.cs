/*
 * Places a character by id and position with a show-animation id, staging it in charaInfoMapHide
 * and, when the immediate flag is "1", moving all staged entries into charaInfoMapShow. Unlike the
 * face-based variant, the GameObject is created only at reveal time with CreateCharacterImage3, so
 * staged entries carry no instance. ProcessAtLoad updates only the maps, and ProcessAtPostLoad
 * rebuilds an image for every shown character.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ScriptEngine.Structures;
using Utility;

namespace ScriptEngine.Command
{
	public sealed class ShowChara3 : BaseCharacter, ICommand
	{
		public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
		{
			int chara_id = int.Parse(args[0]);
			int pos_id = int.Parse(args[1]);
			int show_anime_id = int.Parse(args[2]);
			bool is_immediate = (args[3] == "1");

			// すでに同じIDを表示状態の場合は無視
			if (param.charaInfoMapShow.ContainsKey(chara_id)) {
				if (param.charaInfoMapShow[chara_id].posId == pos_id) {
					yield break;
				}
			}

			// おさぼり処理
			// 指定場所にキャラがいた場合は退場
			param.charaInfoMapHide = param.charaInfoMapHide
				.Where (e => e.Value.posId != pos_id)
				.ToDictionary (e => e.Key, e => e.Value);

			// The map was just rebuilt without entries at pos_id, so the indexer adds or
			// overwrites only this character's slot.
			param.charaInfoMapHide [chara_id] = GetHideCharacterInfo (chara_id, pos_id, show_anime_id);

			if (is_immediate) {

				// 会話を非表示にする
				yield return StartCoroutine (
					new HideMessageOverlay ().Process (null, param, result)
				);

				// 位置IDが一致するものと、別の位置にいる同じキャラをshowから削除
				foreach (var pair in param.charaInfoMapHide) {
					// Only the same character's old instance is destroyed; the filter below keeps
					// a shown entry only if it differs from the pending one in both position and
					// character id.
					if (param.charaInfoMapShow.ContainsKey (pair.Key)) {
						Destroy (param.charaInfoMapShow [pair.Key].instance);
					}
					param.charaInfoMapShow = param.charaInfoMapShow
						.Where (e => e.Value.posId != pair.Value.posId && e.Key != pair.Key)
						.ToDictionary (e => e.Key, e => e.Value);
				}

				// hideのキャラは即時表示させる
				// キャラインスタンスを生成
				foreach (var pair in param.charaInfoMapHide) {
					// Each staged character gets a fresh image under the image panel at its stored
					// position.
					GameObject instance = CreateCharacterImage3 (pair.Key, pair.Value.posId, param.presentation.imagePanel.transform);
					pair.Value.instance = instance;
					pair.Value.instanceId = instance.GetInstanceID ();

					CanvasGroup canvas_group = instance.GetComponent<CanvasGroup> ();
					Common.SetAlpha (canvas_group, 1.0f);
				}

				// 表示リストに登録
				foreach (var pair in param.charaInfoMapHide) {
					// Add cannot meet a duplicate key because the filter above already removed
					// every pending character id from the show map.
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
			int pos_id = int.Parse(args[1]);
			int show_anime_id = int.Parse(args[2]);
			bool is_immediate = (args[3] == "1");

			// すでに同じIDを表示状態の場合は無視
			if (param.charaInfoMapShow.ContainsKey(chara_id)) {
				if (param.charaInfoMapShow[chara_id].posId == pos_id) {
					return;
				}
			}

			// おさぼり処理
			// 指定場所にキャラがいた場合は退場
			param.charaInfoMapHide = param.charaInfoMapHide
				.Where (e => e.Value.posId != pos_id)
				.ToDictionary (e => e.Key, e => e.Value);

			param.charaInfoMapHide [chara_id] = GetHideCharacterInfo (chara_id, pos_id, show_anime_id);

			if (is_immediate) {
				new HideMessageOverlay().ProcessAtLoad (null, param, result);

				// 位置IDが一致するものと、別の位置にいる同じキャラをshowから削除
				foreach (var pair in param.charaInfoMapHide) {
					param.charaInfoMapShow = param.charaInfoMapShow
						.Where (e => e.Value.posId != pair.Value.posId && e.Key != pair.Key)
						.ToDictionary (e => e.Key, e => e.Value);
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
			var loop_cnt = 0;
			var background_cnt = GameObject.FindWithTag ("SEngine_Background") == null ? 0 : 1;
			foreach (var pair in param.charaInfoMapShow) {
				pair.Value.instance = CreateCharacterImage3 (pair.Key, pair.Value.posId, param.presentation.imagePanel.transform);
				pair.Value.instanceId = pair.Value.instance.GetInstanceID ();
				// Characters stack right above the background in map order: with a background
				// tagged SEngine_Background and three shown characters their sibling indices
				// become 1, 2 and 3; without one, 0, 1 and 2.
				pair.Value.instance.transform.SetSiblingIndex (background_cnt + loop_cnt++);
				Common.SetAlpha (pair.Value.instance.GetComponent<CanvasGroup>(), 1.0f);
			}
		}
	}
}
