/*
 * Hides shown images by image id, working on the imageInfoShow list the way HideChara works on its
 * map. Every entry with the given id is marked willRemove. Only when args[1] is "1" are all marked
 * images, including ones marked by earlier calls, faded, destroyed and pruned from the list.
 * ProcessAtLoad marks and prunes the list without fading or destroying objects.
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
    public sealed class HideImage : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            int image_id = int.Parse(args[0]);
            bool is_immediate = args[1] == "1";

            // An id with no entry logs an error and ends the command with nothing marked.
            if( !param.imageInfoShow.Where(e=>e.imageId == image_id).Any() ){
                Debug.LogError("cannot be found the image that will be erase. id is " + image_id);
                yield break;
            }

            // ToList is needed because ForEach is a List method; every entry sharing the id is
            // marked, not just the first.
            param.imageInfoShow.Where(e=>e.imageId == image_id).ToList().ForEach(e=>{ e.willRemove = true; });

            if( !is_immediate ){
                yield break;
            }

            yield return StartCoroutine(new HideMessageOverlay().Process(null, param, result));

            // images is a lazy query, evaluated again in each fade step and in the destroy loop.
            var images = param.imageInfoShow.Where(e=>e.willRemove).Select(e=>e.instance.GetComponent<Image>());

            float duration = param.isSkipText ? Utility.Singleton<ConfigAccessor>.Instance().Get().charaFadeTimeSkip : Utility.Singleton<ConfigAccessor>.Instance().Get().charaFadeTime;
            yield return StartCoroutine(Common.LerpWithTimeCoroutine(1f, 0f, duration, (value)=>{
                foreach( var image in images ){
                    // An image whose alpha is already below the current fade value is left alone,
                    // so a partly transparent image is never raised. Example: an image at 0.4
                    // stays at 0.4 until the fade reaches 0.4, then follows it down.
                    if( image.color.a < value )
                        continue;
                    Common.SetAlpha(image, value);
                }
            }));

            foreach( var image in images ){
                Destroy(image.gameObject);
            }

            // The list is rebuilt without the marked entries once their objects are destroyed.
            param.imageInfoShow = param.imageInfoShow.Where(e=>!e.willRemove).ToList();
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            int image_id = int.Parse(args[0]);
            bool is_immediate = args[1] == "1";

            if( !param.imageInfoShow.Where(e=>e.imageId == image_id).Any() ){
                Debug.LogError("cannot be found the image that will be erase. id is " + image_id);
                return;
            }

            param.imageInfoShow.Where(e=>e.imageId == image_id).ToList().ForEach(e=>{ e.willRemove = true; });

            if( !is_immediate ){
                return;
            }

            var overlay = new HideMessageOverlay();
            overlay.ProcessAtLoad(null, param, result);

            param.imageInfoShow = param.imageInfoShow.Where(e=>!e.willRemove).ToList();
        }
    }
}
