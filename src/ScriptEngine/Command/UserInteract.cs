/*
 * Script command that enables or disables player operation of the system window by sending
 * EnableSystem with a flag taken from the first argument. Enabling also makes the window's
 * CanvasGroup fully opaque, while disabling leaves its alpha unchanged. Process and ProcessAtLoad
 * do the same work, the first as a one-step coroutine.
 */
using System.Collections;
using UnityEngine;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
	/// # ユーザー操作関連
	/// 
	/// ## 目的
	/// $1 == 1ならユーザーが操作可能にする。$1 == 0は不可にする。
	public sealed class UserInteract
		: Base
		, ICommand
	{
		public IEnumerator Process( string[] args, CommandParameter param, CommandResult result )
		{
			if( param.presentation.userInteraction == null ) yield break;
			// Only the exact string "1" enables input; any other value, such as "01" or " 1",
			// disables it.
			var is_interact = args[0] == "1";
			param.presentation.userInteraction.SendMessage( "EnableSystem", is_interact );
			if( is_interact ) {
				Common.SetAlpha( param.presentation.userInteraction.GetComponent<CanvasGroup>(), 1.0f );
			}
		}
		public void ProcessAtLoad( string[] args, CommandParameter param, CommandResult result )
		{
			if( param.presentation.userInteraction == null ) return;
			var is_interact = args[0] == "1";
			param.presentation.userInteraction.SendMessage( "EnableSystem", is_interact );
			if( is_interact ) {
				Common.SetAlpha( param.presentation.userInteraction.GetComponent<CanvasGroup>(), 1.0f );
			}
		}
	}
}
