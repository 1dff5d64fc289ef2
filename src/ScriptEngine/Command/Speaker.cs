/*
 * Writes args[0] as-is into the Text component of the speaker object, both at runtime and at load;
 * without a speaker object the command does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
	public sealed class Speaker : Base , ICommand
	{
		public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
		{
			GameObject speaker = param.presentation.speaker;
			if (speaker != null) {
				// Only the first argument is used.
				speaker.GetComponent<Text> ().text = args [0];
			}
			yield break;
		}

		public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
		{
			GameObject speaker = param.presentation.speaker;
			if (speaker != null) {
				speaker.GetComponent<Text> ().text = args [0];
			}
		}
	}
}
