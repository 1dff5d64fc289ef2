/*
 * Spawns a particle effect selected by args[0], and skips it entirely while text skipping is on.
 * Only WhiteParticle is handled: the White prefab is created under the image panel and named
 * "White", so EffectStop can find it again by that name. ProcessAtLoad does nothing.
 */
using System.Collections;
using ScriptEngine.Structures;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace ScriptEngine.Command
{
    public sealed class Effect : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            if( param.isSkipText )
                yield break;

            int effect_id = int.Parse(args[0]);
            var effect = (Parameter.Effect)effect_id;
            switch( effect ){
                case Parameter.Effect.WhiteParticle:
                    var particle = Instantiate(Resources.Load("Prefab/Particle/White")) as GameObject;
                    particle.name = "White";
                    particle.transform.SetParent(param.presentation.imagePanel.transform);
                    // Scale and local position are set after SetParent so the particle sits at
                    // normal scale, 30 units above the panel's origin.
                    particle.transform.localScale = Vector3.one;
                    particle.transform.localPosition = new Vector3(0, 30, 0);
                    break;
            }

            yield break;
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
        }

    }
}
