/*
 * Marks one shown character for removal. When args[1] is "1", it also fades out and destroys every
 * marked character at once. Without the immediate flag, the character only gets willRemove and
 * stays on screen, so several calls can be batched and removed together by a later immediate one.
 * ProcessAtLoad does the same marking and map pruning without fading or destroying objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ScriptEngine.Structures;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace ScriptEngine.Command
{
    public sealed class HideChara : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            int chara_id = int.Parse(args[0]);
            bool is_immediate = args[1] == "1";

            // An unknown id is logged as an error, and the command ends with the map unchanged.
            if( !param.charaInfoMapShow.ContainsKey(chara_id) ){
                Debug.LogError("cannot be found the character that will be erase. id is " + chara_id);
                yield break;
            }
            param.charaInfoMapShow[chara_id].willRemove = true;

            if( !is_immediate ){
                yield break;
            }

            yield return StartCoroutine(new HideMessageOverlay().Process(null, param, result));

            // Each tagged scene object's instance id is matched against the stored ids, so only
            // images of marked characters, from this call or earlier ones, are faded.
            var instance_ids = param.charaInfoMapShow.Where(e=>e.Value.willRemove).Select(e=>e.Value.instanceId).ToArray();
            // cgs is a lazy LINQ query, so it is evaluated again in every fade step and in the
            // destroy loop below.
            var cgs = GameObject.FindGameObjectsWithTag("SEngine_CharaImage").Where(e=>0 <= System.Array.IndexOf(instance_ids, e.GetInstanceID())).Select(e=>e.GetComponent<CanvasGroup>());

            float duration = param.isSkipText ? Utility.Singleton<ConfigAccessor>.Instance().Get().charaFadeTimeSkip : Utility.Singleton<ConfigAccessor>.Instance().Get().charaFadeTime;
            yield return StartCoroutine(Common.LerpWithTimeCoroutine(1f, 0f, duration, (value)=>{
                foreach( var cg in cgs ){
                    Common.SetAlpha(cg, value);
                }
            }));

            foreach( var cg in cgs ){
                Destroy(cg.gameObject);
            }

            // A new dictionary replaces the map and keeps only entries without willRemove; this
            // runs after their objects are destroyed.
            param.charaInfoMapShow = param.charaInfoMapShow.Where(e=>!e.Value.willRemove).ToDictionary(e=>e.Key, e=>e.Value);
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            int chara_id = int.Parse(args[0]);
            bool is_immediate = args[1] == "1";

            if( !param.charaInfoMapShow.ContainsKey(chara_id) ){
                Debug.LogError("cannot be found the character that will be erase. id is " + chara_id);
                return;
            }
            param.charaInfoMapShow[chara_id].willRemove = true;

            if( !is_immediate ){
                return;
            }

            var overlay = new HideMessageOverlay();
            overlay.ProcessAtLoad(null, param, result);

            param.charaInfoMapShow = param.charaInfoMapShow.Where(e=>!e.Value.willRemove).ToDictionary(e=>e.Key, e=>e.Value);
        }
    }
}
