/*
 * Plays a screen effect chosen by args[0] as a Parameter.DisplayEffect value. Vibrate fires an
 * animator trigger on the image panel and can wait for it. Swirl hides the message overlay and
 * puts the swirl material on the tagged background image. UVMoving does nothing. No effect runs
 * when no image panel is set, and ProcessAtLoad does nothing.
 */
using System.Collections;
using ScriptEngine.Structures;
using Utility;
using UnityEngine;
using UnityEngine.UI;

namespace ScriptEngine.Command
{
    public sealed class DisplayEffect : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            if( param.presentation.imagePanel == null )
                yield break;

            int effect_id = int.Parse(args[0]);
            // Only the exact string "1" turns waiting on; any other value ends the command right
            // after the trigger is set.
            bool wait = args[1] == "1";
            switch( (Parameter.DisplayEffect)effect_id ){
                case Parameter.DisplayEffect.Vibrate:
                    var animator = param.presentation.imagePanel.GetComponent<Animator>();
                    animator.SetTrigger("Vibrate");
                    if( !wait )
                        yield break;

                    // Skipping one frame gives the animator a frame to take the trigger before its
                    // state is polled through CoroutineUtil.WaitForCondition.
                    yield return null;
                    yield return StartCoroutine(CoroutineUtil.WaitForCondition(()=>{ return !animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"); }));
                    break;
                case Parameter.DisplayEffect.Swirl:
                    yield return StartCoroutine(new HideMessageOverlay().Process(null, param, result));
                    var background = GameObject.FindWithTag("SEngine_Background");
                    if( background == null )
                        yield break;

                    var image = background.GetComponent<Image>();

                    var mat = Resources.Load<Material>("Material/Swirl");
                    image.material = mat;
                    var dest_radius = 1f;
                    // These values are written to the material loaded from Resources; _StartTime
                    // records Time.timeSinceLevelLoad at the moment the effect starts.
                    mat.SetFloat("_Angle", 0f);
                    mat.SetFloat("_Radius", dest_radius);
                    mat.SetFloat("_StartTime", Time.timeSinceLevelLoad);
                    break;
                case Parameter.DisplayEffect.UVMoving:
                    break;
            }
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
        }
    }
}
