/*
 * Handles press and hover on a choice button and ignores both while its Button is not
 * interactable; a press sends id to the tagged Engine and then plays the confirm sound.
 */
using ScriptEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scene.Scenario
{
    public class IfButton : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
    {
        public int id;
        Button button;

        void Awake()
        {
            button = GetComponent<Button>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!button.interactable) return;
            // The Engine is looked up again on every press, so an object tagged ScriptEngine
            // carrying an Engine must exist by then.
            GameObject.FindWithTag("ScriptEngine")
                      .GetComponent<Engine>()
                      .OnClickIfButton(id);
            Common.PlaySEDecidedIf();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!button.interactable) return;
            Common.PlaySESelectedIf();
        }
    }
}
