/*
 * Shows a speaker icon and then a message by chaining ShowSpeakerIcon and Message. args[1] goes to
 * the icon command, and args[0], args[2] and args[3] go to Message as text, voice id and text id.
 * The voice and text ids stay strings here and are parsed by Message. Load replay calls both
 * commands' load methods in the same order.
 */
using System.Collections;

namespace ScriptEngine.Command
{
    /// <summary>
    /// 話者アイコン付きでメッセージを表示するコマンド
    /// </summary>
    public sealed class MessageWithSpeakerIcon : Base, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            string text = args[0];
            string speaker_icon = args[1];
            string voice_id = args[2];
            string text_id = args[3];
            yield return StartCoroutine(new ShowSpeakerIcon().Process(new string[] { speaker_icon }, param, result));
            // Runs only after the icon command completes, so the icon is set before the text
            // reveal begins.
            yield return StartCoroutine(new Message().Process(new string[] { text, voice_id, text_id }, param, result));
        }

        /// <summary>
        /// processを実行します(ロード用)
        /// </summary>
        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            string text = args[0];
            string speaker_icon = args[1];
            string voice_id = args[2];
            string text_id = args[3];

            new ShowSpeakerIcon().ProcessAtLoad(new string[] { speaker_icon }, param, result);
            new Message().ProcessAtLoad(new string[] { text, voice_id, text_id }, param, result);
        }
    }
}
