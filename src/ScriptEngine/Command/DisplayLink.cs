/*
 * Records args[0] as the current link URL on the shared parameter; Process and ProcessAtLoad both
 * do only this, and nothing is opened or shown here.
 */
using System.Collections;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
    public sealed class DisplayLink : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            string url = args[0];
            param.url = url;
            yield break;
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            string url = args[0];
            param.url = url;
        }
    }
}
