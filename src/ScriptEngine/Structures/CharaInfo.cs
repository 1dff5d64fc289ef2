/*
 * Runtime record for one character on screen: its scene object and instanceId, its face, position
 * and show-animation IDs, the willRemove mark and updateFaceId.
 */
using UnityEngine;

namespace ScriptEngine.Structures {
	/// <summary>
	/// キャラクター情報.
	/// </summary>
	public class CharaInfo {

		public GameObject instance;
		public int instanceId;

		/// <summary>
		/// 表情ID.
		/// </summary>
		public int faceId;

		/// <summary>
		/// 表示位置ID.
		/// </summary>
		public int posId;

		/// <summary>
		/// 表示アニメーションID.
		/// </summary>
		public int showAnimeId;

		/// <summary>
		/// 削除予定？.
		/// </summary>
		public bool willRemove;

		/// <summary>
		/// （更新の）表情ID.
		/// </summary>
		public int updateFaceId;

	}
}
