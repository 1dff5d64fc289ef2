/*
 * Requests a scene change by writing the scene name for the given id into result.nextScene, and
 * stops any playing voice.
 */
using ScriptEngine.Structures;
namespace ScriptEngine.Command
{
    using System.Collections;

    // CHSCN命令
    // var0: コンバートされたＩＤ
    public sealed class ChangeScene : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            var id = int.Parse(args[0]);
            result.nextScene = Parameter.GetSceneNameById(id);

            // 音声が残っていたら抹殺する
            Utility.Singleton<SoundPlayer>.Instance().StopVoice(1f);

            yield break;
        }

        /// <summary>
        /// At load, neither the scene request nor the voice stop is applied.
        /// </summary>
        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            // Nop
        }
    }
}
