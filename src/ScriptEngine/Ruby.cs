/*
 * Unity component exposing a public currentLine counter; nothing here updates it.
 */
using UnityEngine;

namespace ScriptEngine {
    public class Ruby : MonoBehaviour {
        public int currentLine;
    }
}
