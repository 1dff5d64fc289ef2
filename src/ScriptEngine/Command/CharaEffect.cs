/*
 * Plays an animator trigger on one shown character after hiding the overlaid message, then waits
 * on the animator's state before finishing. The load version changes nothing.
 */
using ScriptEngine.Structures;
namespace ScriptEngine.Command
{
    using System.Collections;
    using UnityEngine;

    // CHEFF命令
    // var0: キャラクタＩＤ
    // var1: エフェクトＩＤ
    public sealed class CharaEffect : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            var chara_id = int.Parse(args[0]);
            var chara_effect_id = int.Parse(args[1]);

            // まず、オーバーレイ中のメッセージを消す
            yield return StartCoroutine((new HideMessageOverlay()).Process(null, param, result));

            // エフェクトを指定された時間、有効にする
            if (!param.charaInfoMapShow.ContainsKey(chara_id))
            {
                // Only shown characters can play an effect; an id present only in the hidden map
                // is reported as missing.
                Debug.LogError("cannot be found the character. id is " + chara_id);
                yield break;
            }

            var animator = param.charaInfoMapShow[chara_id].instance.GetComponent<Animator>();
            animator.SetTrigger(Parameter.GetCharacterEffectById(chara_effect_id));

            // 反映を待つ
            yield return null;

            // The one-frame yield lets the trigger take effect before the base layer's state name
            // is tested.
            yield return StartCoroutine(Utility.CoroutineUtil.WaitForCondition(() =>
                !animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")));
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            // Nop
        }
    }
}
