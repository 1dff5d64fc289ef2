using UnityEngine;

namespace ScriptEngine.Structures {
	/// <summary>
	/// 設定.
	/// </summary>
	public class Config {

		/// <summary>
		/// コマンドと引数のリスト.
		/// </summary>
		public int[] commandArgsNum;

		/// <summary>
		/// 表示タイプ.
		/// </summary>
		public int textOverlayType;

		/// <summary>
		/// 開始スクリプト名.
		/// </summary>
		public string startScriptName;

		/// <summary>
		/// 開始スクリプトのID.
		/// </summary>
		public int startScriptId;

		/// <summary>
		/// デフォルトの文字サイズ.
		/// </summary>
		public int defaultFontSize;

		/// <summary>
		/// デフォルトの文字送り.
		/// </summary>
		public float defaultTextSpeed;

		/// <summary>
		/// 自動メッセージ送りの待ち時間.
		/// </summary>
		public float autoTextInterval;

		/// <summary>
		/// 背景の解像度横.
		/// </summary>
		public int bgWidth;

		/// <summary>
		/// 背景の解像度縦.
		/// </summary>
		public int bgHeight;

		/// <summary>
		/// 顔画像の解像度横.
		/// </summary>
		public int charaFaceWidth;

		/// <summary>
		/// 顔画像の解像度縦.
		/// </summary>
		public int charaFaceHeight;

		/// <summary>
		/// キャラクターの変化，フェード時間（Auto）.
		/// </summary>
		public float charaFadeTime;

		/// <summary>
		///キャラクターの変化，フェード時間（Skip）.
		/// </summary>
		public float charaFadeTimeSkip;

		/// <summary>
		/// キャラクターの変化，顔差分フェード時間（Auto）.
		/// </summary>
		public float charaFaceFadeTime;

		/// <summary>
		/// キャラクターの変化，顔差分フェード時間（Skip）.
		/// </summary>
		public float charaFaceFadeTimeSkip;

		/// <summary>
		/// メッセージオーバーレイの表示フェード時間.
		/// </summary>
		public float messageOverlayFadeTime;

		/// <summary>
		/// メッセージオーバーレイのα値.
		/// </summary>
		public float messageOverlayAlpha;

		/// <summary>
		/// IFボタンのフェード時間.
		/// </summary>
		public float ifButtonFadeTime;

		/// <summary>
		/// 改行処理の文字数基準.
		/// </summary>
		public int charCountForLineBreak;
	}
}
