/*
 * Runs the page buttons of the save and load screen. Pressing page1, page2 or page3 sets the
 * static currentPage and asks MainScript to show that page. It then broadcasts LampSwitch to all
 * the page buttons so each one redraws itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace Scene.SaveLoad
{
    public class SelectPage : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {
        bool isCurrent = false;
        /// <summary>
        /// Static and shared: Main, SelectData and SelectLock all compute slot numbers from it.
        /// </summary>
        public static int currentPage = 1;

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // The page already shown ignores presses.
            if (isCurrent) return;

            switch (gameObject.name)
            {
                case ("page1"):
                    currentPage = 1;
                    break;
                case ("page2"):
                    currentPage = 2;
                    break;
                case ("page3"):
                    currentPage = 3;
                    break;
            }

            GameObject.FindWithTag("MainScript").SendMessage("ShowPage", currentPage, SendMessageOptions.DontRequireReceiver);
            transform.parent.BroadcastMessage("LampSwitch", SendMessageOptions.DontRequireReceiver);

            if (eventData != null) Common.PlaySysSEDecided();
        }

        public void LampSwitch()
        {
            int no = Convert.ToInt32(this.gameObject.name.Replace("page", string.Empty));
            if (no == currentPage)
            {
                // The current page's button is drawn at zero alpha and marked current; the other
                // buttons are drawn at full alpha.
                Common.SetAlpha(GetComponent<Image>(), 0.0f);
                isCurrent = true;
            }
            else
            {
                Common.SetAlpha(GetComponent<Image>(), 1.0f);
                isCurrent = false;
            }
        }
    }
}
