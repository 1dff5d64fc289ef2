/*
 * Drives the save and load screen for nine slots, shown three per page. Start loads every slot
 * file into userData, resets the page to 1 and fills the three slot panels. SelectData panels send
 * Save or Load with a zero-based slot number through SendMessage, which reaches these private
 * methods. StaticData's isSaveScene decides which of the two is sent. The static
 * SelectPage.currentPage is shared with the panels, lock buttons and page buttons, and every slot
 * number here is derived from it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace Scene.SaveLoad
{
    public class Main : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public Sprite backgroundSaveScene;
        public Sprite backgroundLoadScene;
        public Text index1;
        public Text index2;
        public Text index3;

        public SelectData data1;
        public SelectData data2;
        public SelectData data3;
        /// <summary>
        /// Slot cache indexed 0 to 8; an entry is null when no user file was loaded for that slot.
        /// </summary>
        private ScriptEngine.Structures.UserData[] userData = new ScriptEngine.Structures.UserData[9];

        void Start()
        {
            GameObject.Find("/Canvas/Panel").GetComponent<Image>().sprite =
                Utility.Singleton<StaticData>.Instance().isSaveScene ? backgroundSaveScene : backgroundLoadScene;

            // currentPage is static and keeps its value from an earlier visit, so it is reset here
            // and the page lamps redrawn to match.
            SelectPage.currentPage = 1;
            GameObject.Find("/Canvas/Panel/Pages").BroadcastMessage("LampSwitch", SendMessageOptions.DontRequireReceiver);

            for (int i = 0; i < 9; i++)
            {
                userData[i] = Persistent.LoadUserFile(i);
            }

            ShowPage(1);
        }

        public void Enable(bool enable)
        {
            canvasGroup.interactable = enable;
            canvasGroup.blocksRaycasts = enable;
        }

        public void ShowPage(int pageNo)
        {
            // Page 2 gives slots 3, 4 and 5, which the player sees numbered 4, 5 and 6.
            int fileno1 = (pageNo - 1) * 3;
            int fileno2 = (pageNo - 1) * 3 + 1;
            int fileno3 = (pageNo - 1) * 3 + 2;

            index1.text = (fileno1 + 1).ToString();
            index2.text = (fileno2 + 1).ToString();
            index3.text = (fileno3 + 1).ToString();

            // An empty slot gets Reset, which clears its panel to placeholders.
            if (userData[fileno1] != null) data1.SendMessage("UpdateContents", userData[fileno1], SendMessageOptions.DontRequireReceiver);
            else data1.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);

            if (userData[fileno2] != null) data2.SendMessage("UpdateContents", userData[fileno2], SendMessageOptions.DontRequireReceiver);
            else data2.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);

            if (userData[fileno3] != null) data3.SendMessage("UpdateContents", userData[fileno3], SendMessageOptions.DontRequireReceiver);
            else data3.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
        }

        public void OnEndEditMemo1(string editContent)
        {
            // The memo edit goes to the first slot of the current page and is written straight to
            // that slot's file.
            int fileno = (SelectPage.currentPage - 1) * 3;
            userData[fileno].memo = editContent;
            Persistent.SaveUserFile(userData[fileno], fileno);
        }

        public void OnEndEditMemo2(string editContent)
        {
            int fileno = (SelectPage.currentPage - 1) * 3 + 1;
            userData[fileno].memo = editContent;
            Persistent.SaveUserFile(userData[fileno], fileno);
        }

        public void OnEndEditMemo3(string editContent)
        {
            int fileno = (SelectPage.currentPage - 1) * 3 + 2;
            userData[fileno].memo = editContent;
            Persistent.SaveUserFile(userData[fileno], fileno);
            Debug.Log(fileno);
            Debug.Log(editContent);
        }

        public void OnClickSaveLock(int dataIdx, bool isLock)
        {
            // dataIdx is a zero-based slot number, as elsewhere in this class.
            userData[dataIdx].isLock = isLock;
            Persistent.SaveUserFile(userData[dataIdx], dataIdx);
        }

        public void ToReturn()
        {
            Enable(false);
            Common.PlaySysSEDecided();

            Scene.Switcher script = GameObject.FindWithTag("SceneManager").GetComponent<Scene.Switcher>();
            script.ChangeScenePrevious(1.0f, 1.0f, null);
        }

        public ScriptEngine.Structures.UserData GetUserData(int idx)
        {
            return userData[idx];
        }

        private void Load(int fileno)
        {
            Enable(false);

            // Records the chosen slot in StaticData before the Scenario scene is requested.
            Utility.Singleton<StaticData>.Instance().loadFileNo = fileno;
            Utility.Singleton<SoundPlayer>.Instance().StopBGM(1.0f);

            Scene.Switcher script = GameObject.FindWithTag("SceneManager").GetComponent<Scene.Switcher>();
            // The Switcher is handed destroyScriptEngine as its callback, which removes the object
            // tagged ScriptEngine.
            System.Action callback = destroyScriptEngine;
            script.ChangeScene("Scenario", 1.0f, 1.0f, callback);

            Common.PlaySysSEDecided();

            Utility.Singleton<SoundPlayer>.Instance().StopBGM(0.5f);
            Utility.Singleton<SoundPlayer>.Instance().StopSEAll(0.5f);
            Utility.Singleton<SoundPlayer>.Instance().StopVoice(0.5f);
        }

        private void Save(int fileno)
        {
            // A locked slot is never overwritten, while an empty slot can always be saved.
            if (userData[fileno] != null && userData[fileno].isLock) return;
            // The snapshot comes from the running ScriptEngine, so saving needs an object tagged
            // ScriptEngine to exist.
            ScriptEngine.Structures.UserData data = GameObject.FindWithTag("ScriptEngine").GetComponent<ScriptEngine.Engine>().GetUserData();
            data.saveDate = System.DateTime.Now;
            Persistent.SaveUserFile(data, fileno);
            Persistent.SaveScreenCapture(null, fileno);
            userData[fileno] = data;
            // The cache entry is replaced and the current page redrawn, so the panel shows the new
            // date, title and thumbnail.
            ShowPage(SelectPage.currentPage);
            Common.PlaySysSEDecided();
        }

        private void destroyScriptEngine()
        {
            UnityEngine.Object.Destroy(GameObject.FindWithTag("ScriptEngine"));	// -- ScriptEngineを破棄
        }
    }
}
