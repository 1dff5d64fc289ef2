/*
 * Like the plain interaction command, but it also shows or hides the system window. If the first
 * argument is "1", input is enabled and the CanvasGroup alpha is set to 1; any other value
 * disables input and sets the alpha to 0. Both methods return early when no userInteraction object
 * is set. Process does this as a coroutine that ends at once, and ProcessAtLoad does it
 * synchronously for CommandManager.ProcessAtLoad.
 */
using System.Collections;
using UnityEngine;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
	/// # ユーザー操作関連 = UserInteract + そのままシステムウィンドウのアルファ値も変更する
	/// 
	/// ## 目的
	/// $1 == 0ならユーザーが操作不可、さらに非表示にする。
	/// $1 == 1ならユーザーが操作可能、表示する。
	public sealed class UserInteractObject
		: Base
		, ICommand
	{
		public IEnumerator Process( string[] args, CommandParameter param, CommandResult result )
		{
			if( param.presentation.userInteraction == null ) yield break;
			var is_interact = args[0] == "1";
			param.presentation.userInteraction.SendMessage( "EnableSystem", is_interact );
			Common.SetAlpha( param.presentation.userInteraction.GetComponent<CanvasGroup>(), is_interact ? 1.0f : 0 );
		}
		public void ProcessAtLoad( string[] args, CommandParameter param, CommandResult result )
		{
			if( param.presentation.userInteraction == null ) return;
			var is_interact = args[0] == "1";
			param.presentation.userInteraction.SendMessage( "EnableSystem", is_interact );
			Common.SetAlpha( param.presentation.userInteraction.GetComponent<CanvasGroup>(), is_interact ? 1.0f : 0 );
		}
	}
}
