/*
 * Reorders a shown character's image among its siblings. It locates the GameObject by tag, by name
 * and by the instance id recorded in the character's info, then sets its sibling index to the
 * number of shown characters. Process and ProcessAtLoad do the same work.
 */
namespace ScriptEngine.Command
{
    using System.Collections;
    using System.Linq;
    using ScriptEngine.Structures;
    using UnityEngine;

    // CHORD命令
    // var0: キャラクタＩＤ
    public sealed class CharaOrder : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            var chara_id = int.Parse(args[0]);

            if (!param.charaInfoMapShow.ContainsKey(chara_id))
            {
                Debug.LogError("cannot be found the character. id is " + chara_id);
                yield break;
            }

            // ChangeFace命令内でEffectContainerのファインド結果が入る。１ループ経過してしまえば直前の結果がまだ有効である為、CharaOrder命令が最後に処理されると期待した結果が取得できない
            var target = GameObject.FindGameObjectsWithTag("SEngine_CharaImage")
                                   .Where(e => e.name == "CharaImage")
                                   .Single(e => e.gameObject.GetInstanceID() == param.charaInfoMapShow[chara_id].instanceId);
            // 1 + Count - 1 equals Count. With three shown characters the image moves to index 3,
            // and the siblings between its old and new positions shift by one.
            target.transform.SetSiblingIndex(1 + param.charaInfoMapShow.Count - 1); // メッセージデータの前に配置する
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            var chara_id = int.Parse(args[0]);

            if (!param.charaInfoMapShow.ContainsKey(chara_id))
            {
                Debug.LogError("cannot be found the character. id is " + chara_id);
                return;
            }

            // Single throws unless exactly one tagged object named CharaImage has the stored
            // instance id, so a stale or duplicated image stops the command.
            var target = GameObject.FindGameObjectsWithTag("SEngine_CharaImage")
                                   .Where(e => e.name == "CharaImage")
                                   .Single(e => e.gameObject.GetInstanceID() == param.charaInfoMapShow[chara_id].instanceId);
            target.transform.SetSiblingIndex(1 + param.charaInfoMapShow.Count - 1); // メッセージデータの前に配置する
        }
    }
}
