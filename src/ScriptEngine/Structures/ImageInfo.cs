/*
 * Runtime record for one image on screen: its scene object, image and show-animation IDs, the
 * willRemove mark, and ofsx and ofsy.
 */
using UnityEngine;

namespace ScriptEngine.Structures {
	/// <summary>
	/// 画像情報.
	/// </summary>
	public class ImageInfo {
		public GameObject instance;
		/// <summary>
		/// 画像のID.
		/// </summary>
		public int imageId;

		/// <summary>
		/// 表示アニメーションのID.
		/// </summary>
		public int showAnimeId;

		/// <summary>
		/// 削除予定？.
		/// </summary>
		public bool willRemove;

		public float ofsx;
		public float ofsy;
	}
}
