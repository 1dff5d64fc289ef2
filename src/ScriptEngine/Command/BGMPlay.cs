/*
 * Script command that starts background music. During normal play, Process parses the fade
 * seconds, resource id and loop flag and plays the track at once. While loading, ProcessAtLoad
 * only stores the id and loop flag in param.reservedBGMInfo. ProcessAtPostLoad later plays that
 * reserved track with a fixed one-second fade, then pauses it if the tuple's third item is true.
 */
using UnityEngine;
using Utility;

namespace ScriptEngine.Command
{
	public sealed class BGMPlay : Base, ICommand
	{
		/// <summary>
		/// BGMを再生する
		/// Arguments:
		///   argv[0] : フェード時間(秒)
		///   argv[1] : リソースID
		///   argv[2] : ループ再生の有無(0, 1)
		/// </summary>
		public System.Collections.IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
		{
			var duration = float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture);
			var bgmId = int.Parse(args[1]);
			// Looping is on only when the argument parses to exactly 1, so 0 or 2 both mean no
			// loop.
			var isLoop = (int.Parse(args[2]) == 1);
			
			Singleton<SoundPlayer>.Instance().PlayBGM(bgmId, duration, isLoop);
			
			yield break;
		}

		public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
		{
			var bgm_id = int.Parse(args[1]);
			var is_loop = (int.Parse(args[2]) == 1);
			// The fade argument is dropped while loading, and the third item, the pause flag,
			// starts false.
			param.reservedBGMInfo = Tuple.Create(bgm_id, is_loop, false);
		}

		public void ProcessAtPostLoad(ScriptEngine.Structures.CommandParameter param)
		{
			// ロード後でないと決定できない場合に実行する
			if (null == param.reservedBGMInfo) {
				return;
			}

			var bgm_id = param.reservedBGMInfo.Item1;
			var is_loop = param.reservedBGMInfo.Item2;
			var is_pause = param.reservedBGMInfo.Item3;
			
			// The saved fade time is not kept, so a reserved track always fades in over 1 second.
			Singleton<SoundPlayer>.Instance().PlayBGM(bgm_id, 1F, is_loop);

			if (is_pause) {
				Singleton<SoundPlayer>.Instance().PauseBGM();
			}
		}
	}
}
