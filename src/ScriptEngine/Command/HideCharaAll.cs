/*
 * Fades out and destroys all character images, then empties the shown-character map. It does
 * nothing when the map is already empty, and it hides the message overlay before fading.
 * ProcessAtLoad only hides the overlay and clears the map.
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
    public sealed class HideCharaAll : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            if( param.charaInfoMapShow.Count == 0 )
                yield break;

            yield return StartCoroutine(new HideMessageOverlay().Process(null, param, result));

            // Images are chosen by tag plus the object name "CharaImage", not by the map contents,
            // so any tagged object with that name is faded even without an entry. The query is
            // lazy and runs again in each loop.
            var cgs = GameObject.FindGameObjectsWithTag("SEngine_CharaImage").Where(e=>e.name == "CharaImage").Select(e=>e.GetComponent<CanvasGroup>());

            float duration = param.isSkipText ? Utility.Singleton<ConfigAccessor>.Instance().Get().charaFadeTimeSkip : Utility.Singleton<ConfigAccessor>.Instance().Get().charaFadeTime;
            yield return StartCoroutine(Common.LerpWithTimeCoroutine(1f, 0f, duration, (value)=>{
                foreach( var cg in cgs ){
                    Common.SetAlpha(cg, value);
                }
            }));

            foreach( var cg in cgs ){
                Destroy(cg.gameObject);
            }

            // Clear empties the existing dictionary in place, whereas HideChara swaps in a
            // filtered copy.
            param.charaInfoMapShow.Clear();
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            if( param.charaInfoMapShow.Count == 0 )
                return;

            var overlay = new HideMessageOverlay();
            overlay.ProcessAtLoad(null, param, result);
            param.charaInfoMapShow.Clear();
        }
    }
}
