/*
 * Toggles the lock of the save slot whose panel is this button's parent. It shows the lock at full
 * or zero alpha and writes the slot file. The slot is looked up through Main, which Start finds by
 * the MainScript tag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace Scene.SaveLoad
{
    public class SelectLock : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {
        Main mainScript;

        private void Start()
        {
            mainScript = GameObject.FindWithTag("MainScript").GetComponent<Main>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            int index = GetOwnIndex();

            ScriptEngine.Structures.UserData data = mainScript.GetUserData(index);
            // An empty slot has nothing to lock, so the press is ignored and no sound plays.
            if (data == null) return;

            data.isLock = !data.isLock;
            Common.SetAlpha(GetComponent<Image>(), data.isLock ? 1.0f : 0.0f);

            Common.PlaySysSEDecided();

            Persistent.SaveUserFile(data, index);
        }

        private int GetOwnIndex()
        {
            // The parent's name, such as Data3, gives the slot on the page; on page 2 that is (2 -
            // 1) * 3 + 3 - 1 = 5.
            return (SelectPage.currentPage - 1) * 3 +
                Convert.ToInt32(transform.parent.name.Replace("Data", string.Empty)) - 1;
        }
    }
}
