/*
 * Shows a two-way choice and stores the picked number as a string, such as "2" for the second
 * option, in the script variable named by args[2]. ProcessAtLoad takes the number from
 * param.resultIf at param.currentIfNo and advances that index by one, which keeps replay in step
 * with the recorded choices.
 */
using System.Collections;

namespace ScriptEngine.Command
{
    /// <summary>
    /// 選択肢を表示し、選んだ肢の番号を変数に代入するコマンドです
    /// </summary>
    public sealed class If2WithVar : BaseIf, ICommand
    {
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            yield return StartCoroutine(new HideMessageOverlay().Process(null, param, result));

            string if1text = args[0];
            string if2text = args[1];

            string var_name = args[2];

            yield return StartCoroutine(If(new string[] { if1text, if2text }, param.presentation.if2, param));

            // Overwrites any earlier value of that variable.
            param.variableMap[var_name] = param.selectedIdIfButton.ToString();
        }

        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            string var_name = args[2];

            param.variableMap[var_name] = param.resultIf[param.currentIfNo].ToString();
            param.currentIfNo++;
        }
    }
}
