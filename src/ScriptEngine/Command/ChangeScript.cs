/*
 * Names the next script in result.nextScript and clears the stored IF results so they do not carry
 * over into it. At load it does nothing.
 */
namespace ScriptEngine.Command
{
    using System.Collections;
    using ScriptEngine.Structures;

    // CHSCP命令
    // var0: 移動先スクリプト名
    public sealed class ChangeScript : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            result.nextScript = args[0];

            // IF文のクリア
            param.resultIf.Clear();

            yield break;
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            // Nop
        }
    }
}
