/*
 * Waits until a number of seconds passes or any key is pressed, whichever comes first. A helper
 * coroutine sets a captured local flag after the delay, and the loop polls that flag and
 * Input.anyKeyDown once per frame.
 */
using System.Collections;
using UnityEngine;
using Utility;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
	public sealed class WaitForInput
		: Base
		, ICommand
	{
		public IEnumerator Process( string[] args, CommandParameter param, CommandResult result )
		{
			var duration = float.Parse( args[0], System.Globalization.CultureInfo.InvariantCulture );

			var is_elapsed = false;
			StartCoroutine( CoroutineUtil.WaitForSecondsThenProcess( duration, () => { is_elapsed = true; } ) );
			while( !is_elapsed && !Input.anyKeyDown ) yield return null;
		}
		public void ProcessAtLoad( string[] args, CommandParameter param, CommandResult result )
		{
		}
	}
}
