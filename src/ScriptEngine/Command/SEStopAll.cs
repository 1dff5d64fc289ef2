/*
 * Stops every sound effect with a fade of args[0] seconds, parsed with the invariant culture so
 * that "0.5" reads the same under any locale. Skipping stops them at once without reading args[0],
 * and load replay does nothing.
 */
using System.Collections;

namespace ScriptEngine.Command
{
    /// <summary>
    /// すべての効果音を停止するコマンドです
    /// </summary>
    public sealed class SEStopAll : Base, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            float sec = param.isSkipText ? 0.0f : float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture);
            Utility.Singleton<SoundPlayer>.Instance().StopSEAll(sec);

            yield break;
        }

        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
        }
    }
}
