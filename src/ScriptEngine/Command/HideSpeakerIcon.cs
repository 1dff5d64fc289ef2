/*
 * Hides the speaker icon by deactivating its GameObject, in the same way in live play and in load
 * replay, and does nothing when no icon object is assigned.
 */
using System.Collections;
using UnityEngine;

namespace ScriptEngine.Command
{
    /// <summary>
    /// スピーカーアイコンを非表示にするコマンドクラスです
    /// </summary>
    public sealed class HideSpeakerIcon : Base, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            if (param.presentation.speakerIcon == null)
            {
                yield break;
            }

            param.presentation.speakerIcon.SetActive(false);

            yield break;
        }

        /// <summary>
        /// processを実行します(ロード用)
        /// </summary>
        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            if(param.presentation.speakerIcon == null)
            {
                return;
            }

            // Load replay hides the icon at once, so an icon command replayed later decides the
            // final state.
            param.presentation.speakerIcon.SetActive(false);
        }
    }
}
