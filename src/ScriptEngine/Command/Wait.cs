/*
 * Script command that suspends the script coroutine for the number of seconds in its first
 * argument. The argument is parsed with invariant culture, so "1.5" reads the same in every
 * locale. Nothing happens at load.
 */
using System.Collections;
using UnityEngine;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
	public sealed class Wait
		: Base
		, ICommand
	{
		public IEnumerator Process( string[] args, CommandParameter param, CommandResult result )
		{
			var duration = float.Parse( args[0], System.Globalization.CultureInfo.InvariantCulture );
			yield return new WaitForSeconds( duration );
		}
		public void ProcessAtLoad( string[] args, CommandParameter param, CommandResult result )
		{
		}
	}
}
