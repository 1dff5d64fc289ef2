/*
 * Shows one save slot panel and turns a press on it into a Save or Load request. The panel's
 * object name, Data1 to Data3, combined with the static current page gives its slot. The request
 * goes by SendMessage to the object tagged MainScript, carrying a zero-based slot number.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace Scene.SaveLoad
{
    public class SelectData : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Image thumbnail;
        public Text date;
        public Text title;
        public InputField memo;
        public Image locks;
        public Sprite noDataSprite;

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            string message = Utility.Singleton<StaticData>.Instance().isSaveScene ? "Save" : "Load";
            // On page 3, the Data2 panel gives (3 - 1) * 3 + 2 = 8, which is sent as slot 7.
            int index = (SelectPage.currentPage - 1) * 3 + Convert.ToInt32(this.gameObject.name.Replace("Data", string.Empty));

            GameObject.FindWithTag("MainScript").SendMessage(message, index - 1, SendMessageOptions.DontRequireReceiver);
        }

        public void UpdateContents(ScriptEngine.Structures.UserData userData)
        {
            int index = (SelectPage.currentPage - 1) * 3 + Convert.ToInt32(this.gameObject.name.Replace("Data", string.Empty));
            Sprite sprite = Persistent.LoadScreenCapture(index - 1);

            // A slot with no stored screen capture shows noDataSprite instead.
            thumbnail.sprite = sprite == null ? noDataSprite : sprite;
            date.text = userData.saveDate.ToString("yyyy/MM/dd HH：mm");
            title.text = userData.title;
            memo.text = userData.memo == null ? string.Empty : userData.memo;
            // Memos can be edited only on the save screen.
            memo.interactable = Utility.Singleton<StaticData>.Instance().isSaveScene;
            Common.SetAlpha(locks, userData.isLock ? 1.0f : 0.0f);
            GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        public void Reset()
        {
            thumbnail.sprite = noDataSprite;
            date.text = "────/──/── ──:──";
            title.text = "─────";
            memo.text = string.Empty;
            memo.interactable = false;
            Common.SetAlpha(locks, 0.0f);
            // An empty slot accepts clicks only on the save screen, since there is nothing in it
            // to load.
            GetComponent<CanvasGroup>().blocksRaycasts = Utility.Singleton<StaticData>.Instance().isSaveScene;
        }
    }
}
