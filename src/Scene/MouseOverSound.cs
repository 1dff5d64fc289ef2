/*
 * Receives pointer-enter events from the UI event system and does nothing with them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scene
{
    public class MouseOverSound : MonoBehaviour, IPointerEnterHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
        }
    }
}
