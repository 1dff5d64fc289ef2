/*
 * Every scenario command implements Process, a coroutine taking arguments, parameters and a result
 * to fill, and ProcessAtLoad, the same inputs run without yielding.
 */
using System.Collections;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
    /// <summary>
    /// シナリオコマンドの共通インターフェースです
    /// </summary>
    public interface ICommand
    {
        IEnumerator Process(string[] args, CommandParameter param, CommandResult result);

        void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result);
    }
}
