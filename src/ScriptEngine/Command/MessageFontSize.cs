/*
 * Sets the font size of the message Text to the integer in args[0], identically in live play and
 * load replay, so a loaded game shows the same size. With no message object, the argument is still
 * parsed but nothing changes.
 */
using System.Collections;
using UnityEngine.UI;

namespace ScriptEngine.Command
{
    /// <summary>
    /// メッセージフォントサイズ変換コマンドです
    /// </summary>
    public sealed class MessageFontSize : Base, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            int font_size = int.Parse(args[0]);

            if (param.presentation.message != null)
            {
                param.presentation.message.GetComponent<Text>().fontSize = font_size;
            }

            yield break;
        }
        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            int font_size = int.Parse(args[0]);

            if (param.presentation.message != null)
            {
                param.presentation.message.GetComponent<Text>().fontSize = font_size;
            }
        }
    }
}
