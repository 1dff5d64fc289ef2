/*
 * Script command that replays the current background music. While loading, it keeps any reserved
 * track and loop flag but clears the pause flag, and it leaves a null reservation as it is.
 */
using UnityEngine;
using Utility;

namespace ScriptEngine.Command
{
	public sealed class BGMRestart : Base, ICommand
	{
		/// <summary>
		/// 現在のBGMを再生し直す
		/// </summary>
		public System.Collections.IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
		{
			Singleton<SoundPlayer>.Instance().RestartBGM();
			yield break;
		}

		public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
		{
			if (null != param.reservedBGMInfo) {
				param.reservedBGMInfo = Tuple.Create(param.reservedBGMInfo.Item1, param.reservedBGMInfo.Item2, false);
			}
		}
	}
}
