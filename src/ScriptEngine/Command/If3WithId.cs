/*
 * Shows a three-way choice and jumps to command number args[3], args[4] or args[5], whichever
 * matches the picked option. Process hides the overlay first, waits on the shared If coroutine and
 * maps the selection with a switch. ProcessAtLoad maps the recorded answer through an array and
 * advances param.currentIfNo, so the next replayed choice reads the next recorded answer.
 */
using System.Collections;

namespace ScriptEngine.Command
{
    /// <summary>
    /// 選択肢を表示し、選ばれた番号のコマンドまでジャンプするコマンドです
    /// </summary>
    public sealed class If3WithId : BaseIf, ICommand
    {
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            yield return StartCoroutine(new HideMessageOverlay().Process(null, param, result));

            string if1text = args[0];
            string if2text = args[1];
            string if3text = args[2];
            int if1cmdno = int.Parse(args[3]);
            int if2cmdno = int.Parse(args[4]);
            int if3cmdno = int.Parse(args[5]);

            yield return StartCoroutine(If(new string[] { if1text, if2text, if3text }, param.presentation.if3, param));

            switch (param.selectedIdIfButton)
            {
                case 1:
                    result.nextCommandNo = if1cmdno;
                    break;
                case 2:
                    result.nextCommandNo = if2cmdno;
                    break;
                case 3:
                    result.nextCommandNo = if3cmdno;
                    break;
                // Any other selection leaves result.nextCommandNo as it was.
                default:
                    break;
            }

            yield break;
        }

        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            int[] cmdnos = new int[] { int.Parse(args[3]), int.Parse(args[4]), int.Parse(args[5]) };

            // The recorded answer is 1-based: 2 gives cmdnos[1], the value of args[4]. A value
            // outside 1 to 3 throws IndexOutOfRangeException.
            result.nextCommandNo = cmdnos[param.resultIf[param.currentIfNo] - 1];
            param.currentIfNo++;
        }
    }
}
