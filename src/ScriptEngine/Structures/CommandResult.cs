/*
 * Result of a command; null and -1 are the unset defaults.
 */
using UnityEngine;

namespace ScriptEngine.Structures {
  public class CommandResult {
    public string  nextScript   = null;
    public string  nextScene    = null;
    public int     nextCommandNo = -1;
  }
}
