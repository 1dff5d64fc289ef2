/*
 * Stages a character at a position with a show-animation id. If it is not already shown at that
 * position, it drops any pending entry at the same position from charaInfoMapHide and stores the
 * entry built by GetHideCharacterInfo under the character id. Process and ProcessAtLoad do the
 * same work, Process never waits, and nothing is instantiated or moved to charaInfoMapShow here.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ScriptEngine.Structures;
using Utility;

namespace ScriptEngine.Command
{
	public sealed class ShowChara2 : BaseCharacter, ICommand
	{
		public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
		{
			int chara_id = int.Parse(args[0]);
			int pos_id = int.Parse(args[1]);
			int show_anime_id = int.Parse(args[2]);

			// すでに同じIDを表示状態の場合は無視
			if (param.charaInfoMapShow.ContainsKey(chara_id)) {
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

			param.charaInfoMapHide [chara_id] = GetHideCharacterInfo (chara_id, pos_id, show_anime_id);
		}

		public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
		{
			int chara_id = int.Parse(args[0]);
			int pos_id = int.Parse(args[1]);
			int show_anime_id = int.Parse(args[2]);

			// すでに同じIDを表示状態の場合は無視
			if (param.charaInfoMapShow.ContainsKey(chara_id)) {
				if (param.charaInfoMapShow[chara_id].posId == pos_id) {
					return;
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

			param.charaInfoMapHide [chara_id] = GetHideCharacterInfo (chara_id, pos_id, show_anime_id);
		}
	}
}
