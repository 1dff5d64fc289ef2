/*
 * Script command that stops the voice through the SoundPlayer singleton. It parses the first
 * argument as an invariant-culture float, for example "0.5", and passes it to StopVoice. It does
 * nothing at load.
 */
using System.Collections;
using Utility;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
	/// ボイス停止(旧音声停止)
	public sealed class VoiceStop
		: Base
		, ICommand
	{
		public IEnumerator Process( string[] args, CommandParameter param, CommandResult result )
		{
			var time = float.Parse( args[0], System.Globalization.CultureInfo.InvariantCulture );
			if( time == 0 ) {
				Singleton<SoundPlayer>.Instance().StopVoice( 0.0f );
			} else {
				Singleton<SoundPlayer>.Instance().StopVoice( time );
			}
			yield break;
		}
		public void ProcessAtLoad( string[] args, CommandParameter param, CommandResult result )
		{
		}
	}
}
