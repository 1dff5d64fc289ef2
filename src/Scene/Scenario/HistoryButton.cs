/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ScriptEngine;

namespace Scene.Scenario
{
    public class HistoryButton : MonoBehaviour
    {
    }
}
