/*
 * Stops sound effect args[0] immediately, with a fade time of 0, if that effect is playing; load
 * replay does nothing, just as SEPlay's load path starts nothing.
 */
using System.Collections;

namespace ScriptEngine.Command
{
    /// <summary>
    /// 効果音を停止するコマンドです
    /// </summary>
    public sealed class SEStop : Base, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            int se_id = int.Parse(args[0]);

            SoundPlayer player = Utility.Singleton<SoundPlayer>.Instance();

            if (player.IsPlayingSEById(se_id))
            {
                player.StopSE(se_id, 0.0f);
            }

            yield break;
        }

        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
        }
    }
}
