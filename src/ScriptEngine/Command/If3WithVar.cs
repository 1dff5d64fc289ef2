/*
 * Shows a three-way choice and writes the picked number, as a string such as "3", into the
 * variable named by args[3]. The live path hides the message overlay, then waits for the player
 * through the shared If coroutine. The load path copies the recorded answer at param.currentIfNo
 * and advances that index, so replayed choices use up the recorded answers in order.
 */
using System.Collections;

namespace ScriptEngine.Command
{
    /// <summary>
    /// 3つの選択肢を表示し、選んだ肢の番号を変数に代入するコマンドです
    /// </summary>
    public sealed class If3WithVar : BaseIf, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            yield return StartCoroutine(new HideMessageOverlay().Process(null, param, result));

            string if1text = args[0];
            string if2text = args[1];
            string if3text = args[2];

            string var_name = args[3];

            yield return StartCoroutine(If(new string[] { if1text, if2text, if3text }, param.presentation.if3, param));

            param.variableMap[var_name] = param.selectedIdIfButton.ToString();

            yield break;
        }

        /// <summary>
        /// processを実行します(ロード用)
        /// </summary>
        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            string var_name = args[3];

            param.variableMap[var_name] = param.resultIf[param.currentIfNo].ToString();
            param.currentIfNo++;
        }
    }
}
