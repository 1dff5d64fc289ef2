/*
 * Stores args[1] under the name args[0] in the shared variable map, overwriting any earlier value
 * for that name. Process and ProcessAtLoad both do this, and both need at least two arguments.
 */
using System.Collections;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
    public sealed class DeclareVar : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            string key = args[0];
            string value = args[1];
            param.variableMap[key] = value;
            yield break;
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            string key = args[0];
            string value = args[1];
            param.variableMap[key] = value;
        }
    }
}
