/*
 * Sets result.nextCommandNo to the integer in args[0], both in live play and in load replay, so
 * replay follows the same jump; a non-numeric argument makes int.Parse throw FormatException.
 */
using System.Collections;

namespace ScriptEngine.Command
{
    /// <summary>
    /// 指定した番号のコマンドにジャンプするコマンドです
    /// </summary>
    public sealed class Jump : BaseIf, ICommand
    {
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            int id = int.Parse(args[0]);
            result.nextCommandNo = id;
            yield break;
        }

        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            int id = int.Parse(args[0]);
            result.nextCommandNo = id;
        }
    }
}
