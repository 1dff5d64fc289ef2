/*
 * Plays sound effect args[0], looping when args[1] parses to 1. Skipping plays nothing and does
 * not parse the arguments, and load replay plays no sound effects.
 */
using System.Collections;

namespace ScriptEngine.Command
{
    /// <summary>
    /// 効果音を再生するコマンドです
    /// </summary>
    public sealed class SEPlay : Base, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            if (param.isSkipText)
            {
                yield break;
            }

            int se_id = int.Parse(args[0]);
            bool is_loop = int.Parse(args[1]) == 1;

            Utility.Singleton<SoundPlayer>.Instance().PlaySE(se_id, is_loop);

            yield break;
        }

        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
        }
    }
}
