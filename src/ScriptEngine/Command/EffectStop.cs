/*
 * Removes a running effect chosen by args[0]. For WhiteParticle it looks up the child named
 * "White" under the image panel, as placed by Effect, and destroys it when found. Unlike Effect,
 * it also runs while text is skipped.
 */
using System.Collections;
using ScriptEngine.Structures;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace ScriptEngine.Command
{
    public sealed class EffectStop : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            int effect_id = int.Parse(args[0]);
            var effect = (Parameter.Effect)effect_id;
            switch( effect ){
                case Parameter.Effect.WhiteParticle:
                    var target = param.presentation.imagePanel.transform.Find("White");
                    if( target != null )
                        Destroy(target.gameObject);
                    break;
            }

            yield break;
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
        }

    }
}
