/*
 * Script command that reveals the screen by taking the wipe image away. For the Black and White
 * effects it fades alpha from 1 to 0 in place; for the four directional effects it slides the
 * opaque image from the origin by its own width or height. The first argument is the duration in
 * seconds and the second is the effect number cast to Parameter.WipeEffect. Process finishes when
 * the LerpWithTimeCoroutine animation finishes, and ProcessAtLoad only makes the image
 * transparent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
	/// # 画面を明るくする
	/// 
	/// ## 目的
	/// wipe画像のalphaを1 => 0にしたり、refers.wipeをアニメーションさせる。
	public sealed class WipeIn
		: Base
		, ICommand
	{
		public IEnumerator Process( string[] args, CommandParameter param, CommandResult result )
		{
			if( param.presentation.wipe == null ) yield break;

			var duration = float.Parse( args[0], System.Globalization.CultureInfo.InvariantCulture );
			var effect_no = int.Parse( args[1] );

			var image = param.presentation.wipe.GetComponent<Image>();
			var rt = image.rectTransform;
			var alpha_src = 1.0f;
			var alpha_dst = 0.0f;
			// An effect number that matches no case leaves the image untouched, and the command
			// ends at once.
			switch( (Parameter.WipeEffect)effect_no ) {
				case Parameter.WipeEffect.Black:
					rt.anchoredPosition = new Vector2( 0, 0 ); // 全画面黒フェードで使う。
					// The colour is set with alpha 0 here, and the lerp then drives that alpha
					// from alpha_src (1) to alpha_dst (0).
					image.color = new Color( 0, 0, 0, 0 );
					yield return StartCoroutine( Common.LerpWithTimeCoroutine( alpha_src, alpha_dst, duration, ( value ) => Common.SetAlpha( image, value ) ) );
					break;
				case Parameter.WipeEffect.White:
					rt.anchoredPosition = new Vector2( 0, 0 );
					image.color = new Color( 1, 1, 1, 0 );
					yield return StartCoroutine( Common.LerpWithTimeCoroutine( alpha_src, alpha_dst, duration, ( value ) => Common.SetAlpha( image, value ) ) );
					break;
				case Parameter.WipeEffect.Left2Right:
					{
						float start_px = 0.0f;
						// The image slides by its full width: with a width of 1920,
						// anchoredPosition.x goes from 0 to 1920 while the image stays fully
						// opaque.
						float end_px = image.rectTransform.sizeDelta.x;
						rt.anchoredPosition = new Vector2( start_px, 0 );
						Common.SetAlpha( image, 1.0f );
						yield return StartCoroutine( Common.LerpWithTimeCoroutine( start_px, end_px, duration, ( value ) => rt.anchoredPosition = new Vector2( value, 0 ) ) );
					}
					break;
				case Parameter.WipeEffect.Right2Left:
					{
						float start_px = 0.0f;
						// The mirror of Left2Right: x goes from 0 to minus the width, for example
						// 0 to -1920.
						float end_px = -image.rectTransform.sizeDelta.x;
						rt.anchoredPosition = new Vector2( start_px, 0 );
						Common.SetAlpha( image, 1.0f );
						yield return StartCoroutine( Common.LerpWithTimeCoroutine( start_px, end_px, duration, ( value ) => rt.anchoredPosition = new Vector2( value, 0 ) ) );
					}
					break;
				case Parameter.WipeEffect.Up2Down:
					{
						float start_py = 0.0f;
						// The vertical variants move on y. Up2Down goes from 0 to minus the
						// height, and Down2Up goes from 0 to plus the height.
						float end_py = -image.rectTransform.sizeDelta.y;
						rt.anchoredPosition = new Vector2( 0, start_py );
						Common.SetAlpha( image, 1.0f );
						yield return StartCoroutine( Common.LerpWithTimeCoroutine( start_py, end_py, duration, ( value ) => rt.anchoredPosition = new Vector2( 0, value ) ) );
					}
					break;
				case Parameter.WipeEffect.Down2Up:
					{
						float start_py = 0.0f;
						float end_py = image.rectTransform.sizeDelta.y;
						rt.anchoredPosition = new Vector2( 0, start_py );
						Common.SetAlpha( image, 1.0f );
						yield return StartCoroutine( Common.LerpWithTimeCoroutine( start_py, end_py, duration, ( value ) => rt.anchoredPosition = new Vector2( 0, value ) ) );
					}
					break;
			}
		}
		public void ProcessAtLoad( string[] args, CommandParameter param, CommandResult result )
		{
			var obj = param.presentation.wipe;
			if( obj == null ) return;
			var image = obj.GetComponent<Image>();
			// Load applies only the end state, alpha 0, and leaves the position and colour as they
			// are.
			Common.SetAlpha( image, 0.0f );
		}
	}
}
