/*
 * Plain data holder of per-index arrays for character paths, body and face sizes and offsets,
 * faces, positions, image paths and sizes, backgrounds, sound names, BGM and scene data. Nothing
 * here checks that related arrays have the same length, so reading any one of them past its end
 * throws IndexOutOfRangeException.
 */
using UnityEngine;

namespace ScriptEngine.Structures {
	/// <summary>
	/// パラメータ.
	/// </summary>
	public class Parameter {
		/// <summary>
		/// キャラクターのパス.
		/// </summary>
		public string[] character;

		/// <summary>
		/// キャラクター横幅.
		/// </summary>
		public int[] characterBodyWidth;

		/// <summary>
		/// キャラクター縦幅.
		/// </summary>
		public int[] characterBodyHeight;

		/// <summary>
		/// キャラクター顔差分横幅.
		/// </summary>
		public int[] characterFaceWidth;

		/// <summary>
		/// キャラクター顔差分縦幅.
		/// </summary>
		public int[] characterFaceHeight;

		/// <summary>
		/// キャラクター配置のオフセットX.
		/// </summary>
		public float[] characterBodyOfsX;

		/// <summary>
		/// キャラクター配置のオフセットY.
		/// </summary>
		public float[] characterBodyOfsY;

		/// <summary>
		/// キャラクター顔差分配置のオフセットX.
		/// </summary>
		public float[] characterFaceOfsX;

		/// <summary>
		/// キャラクター顔差分配置のオフセットY.
		/// </summary>
		public float[] characterFaceOfsY;


		/// <summary>
		/// キャラクター表情.
		/// </summary>
		public string[] characterFace;

		/// <summary>
		/// キャラクター表示位置.
		/// </summary>
		public float[] characterPosition;

		/// <summary>
		/// 画像のパス.
		/// </summary>
		public string[] imageFilepath;

		/// <summary>
		/// 画像の横幅.
		/// </summary>
		public int[] imageWidth;

		/// <summary>
		/// 画像の縦幅.
		/// </summary>
		public int[] imageHeight;

		/// <summary>
		/// 背景文字列.
		/// </summary>
		public string[] bg;

		/// <summary>
		/// Sound-effect strings are kept apart from sysse below, so the same index can name
		/// different entries in each array.
		/// </summary>
		public string[] se;

		public string[] sysse;

		/// <summary>
		/// BGM文字列.
		/// </summary>
		public string[] bgm;


		public string[] sceneName;

		public string[] scenarioID;
	}
}
