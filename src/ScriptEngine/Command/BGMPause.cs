/*
 * Script command that pauses the BGM. In normal play it pauses at once and ends in the same step.
 */
using System.Collections;
using System.Collections.Generic;
using Utility;
using ScriptEngine.Structures;

namespace ScriptEngine.Command {
    /// <summary>
    /// BGM を一時停止(ポーズ)させます。
    /// </summary>
    public sealed class BGMPause : Base, ICommand {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result) {
            Singleton<SoundPlayer>.Instance().PauseBGM();
            yield break;
        }

        /// <summary>
        /// When a save is loaded, nothing is played. The third item of any reserved BGM entry is
        /// set to true, the first two are kept, and nothing happens if no BGM is reserved.
        /// </summary>
        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result) {
            if (param.reservedBGMInfo == null) {
                return;
            }
            param.reservedBGMInfo = Utility.Tuple.Create(param.reservedBGMInfo.Item1, param.reservedBGMInfo.Item2, true);
        }
    }
}
