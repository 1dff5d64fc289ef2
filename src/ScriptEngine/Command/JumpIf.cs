/*
 * Jumps to command number args[2] only when the variable named by args[0] exists and its value
 * equals args[1] as a string; otherwise result.nextCommandNo is left alone. Process and
 * ProcessAtLoad apply the same test.
 */
using System.Collections;

namespace ScriptEngine.Command
{
    /// <summary>
    /// 変数の値が指定した値の場合に、指定したコマンドにジャンプするコマンドです
    /// </summary>
    public sealed class JumpIf : BaseIf, ICommand
    {
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            string var_name = args[0];
            string target = args[1];
            // The number is parsed before the checks, so a bad number throws even when no jump
            // would happen.
            int id = int.Parse(args[2]);

            if (!param.variableMap.ContainsKey(var_name))
            {
                yield break;
            }

            // This is a plain string comparison: a value of "01" does not match a target of "1".
            if (param.variableMap[var_name] != target)
            {
                yield break;
            }

            result.nextCommandNo = id;
        }

        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            string var_name = args[0];
            string target = args[1];
            int id = int.Parse(args[2]);

            if (!param.variableMap.ContainsKey(var_name))
            {
                return;
            }

            if (param.variableMap[var_name] != target)
            {
                return;
            }

            result.nextCommandNo = id;
        }
    }
}
