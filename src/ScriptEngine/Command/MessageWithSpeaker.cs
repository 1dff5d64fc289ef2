/*
 * Shows the speaker name and then the message by running the Speaker and Message commands in turn,
 * reshaping the four arguments. args[0] is the text, args[1] the speaker, args[2] the voice id and
 * args[3] the text id; Message receives them as text, voice id and text id. The load path calls
 * both load methods in the same order.
 */
using System.Collections;

namespace ScriptEngine.Command
{
    /// <summary>
    /// スピーカー名付きでメッセージを表示するコマンドです
    /// </summary>
    public sealed class MessageWithSpeaker : Base, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            string text = args[0];
            string speaker = args[1];
            string voice_id = args[2];
            string text_id = args[3];

            // Speaker finishes before Message starts, so the name is in place while the line is
            // revealed.
            yield return StartCoroutine(new Speaker().Process(new string[] { speaker }, param, result));
            yield return StartCoroutine(new Message().Process(new string[] { text, voice_id, text_id }, param, result));
        }

        /// <summary>
        /// processを実行します(ロード用)
        /// </summary>
        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            string text = args[0];
            string speaker = args[1];
            string voice_id = args[2];
            string text_id = args[3];

            new Speaker().ProcessAtLoad(new string[] { speaker }, param, result);
            new Message().ProcessAtLoad(new string[] { text, voice_id, text_id }, param, result);
        }
    }
}
