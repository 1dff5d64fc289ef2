/*
 * Script command that stops background music over a fade time. While loading, it clears the
 * reserved track, so BGMPlay's post-load step returns early and plays nothing.
 */
using UnityEngine;
using Utility;

namespace ScriptEngine.Command
{
	public sealed class BGMStop : Base, ICommand
	{
		/// <summary>
		/// BGMを止める
		/// Arguments:
		///   argv[0] : フェード時間(秒)
		/// </summary>
		public System.Collections.IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
		{
			var duration = float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture);
			Singleton<SoundPlayer>.Instance().StopBGM(duration);
			yield break;
		}

		public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
		{
			param.reservedBGMInfo = null;
		}
	}
}
