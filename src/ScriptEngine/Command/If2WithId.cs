/*
 * Shows a two-way choice and jumps to the command number tied to the picked option. Process hides
 * the message overlay, waits on the shared If coroutine, then sets result.nextCommandNo.
 * ProcessAtLoad instead reads the recorded answer from param.resultIf and advances
 * param.currentIfNo, so choices must replay in the order they were recorded.
 */
using System.Collections;

namespace ScriptEngine.Command
{
    /// <summary>
    /// 選択肢を表示し、選ばれた番号のコマンドまでジャンプする選択肢を表現する種類のコマンドをするコマンドです
    /// </summary>
    public sealed class If2WithId : BaseIf, ICommand
    {
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            yield return StartCoroutine(new HideMessageOverlay().Process(null, param, result));

            string if1text = args[0];
            string if2text = args[1];
            int if1cmdno = int.Parse(args[2]);
            int if2cmdno = int.Parse(args[3]);

            yield return StartCoroutine(If(new string[] { if1text, if2text }, param.presentation.if2, param));

            // Only 1 selects args[2]; any other value, for example 2, selects args[3].
            result.nextCommandNo = (param.selectedIdIfButton == 1) ? if1cmdno : if2cmdno;
        }

        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            int if1cmdno = int.Parse(args[2]);
            int if2cmdno = int.Parse(args[3]);

            // Same rule as in Process: a recorded 1 jumps to args[2] and anything else jumps to
            // args[3].
            result.nextCommandNo = (param.resultIf[param.currentIfNo] == 1) ? if1cmdno : if2cmdno;
            param.currentIfNo++;
        }
    }
}
