/*
 * Drives the scenario screen's tap, keyboard and wheel input and its menu buttons, forwarding each
 * action to the script engine that Awake finds by tag. A tap on the display goes to whichever
 * listener is attached to the EventTrigger's PointerDown entry: the normal one advances text, and
 * hiding the overlay swaps in a listener that only restores the overlay. Scrolling up or the
 * backlog button opens the backlog; wheelDeltaY then accumulates scroll, and Update turns it into
 * the current page each frame and shows or hides the page arrows. Save, Load and Config stop skip
 * and auto, interrupt the engine and change scene, leaving static flags that the scenario Main
 * reads when it comes back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using ScriptEngine;
using ScriptEngine.Structures;
using Utility;

namespace Scene.Scenario
{
    public class Interaction : MonoBehaviour
    {
        /// <summary>
        /// Wheel units that make one backlog page: Update divides wheelDeltaY by this, so two
        /// scroll steps of 1 move one page back.
        /// </summary>
        const float kPageScrollAmount = 2;

        CanvasGroup canvasGroup;
        ScriptEngine.Engine scriptEngine;

        public Button autoButton;
        public Button skipButton;
        /// <summary>
        /// Tap area trigger; only its first PointerDown entry is used, and the handlers below
        /// replace that entry's listeners to switch between normal and overlay-hidden taps.
        /// </summary>
        public EventTrigger diplayEvent;

        public CanvasGroup backlogPagePrev;
        public CanvasGroup backlogPageNext;

        /// <summary>
        /// Accumulated scroll while the backlog is open: 0 is the newest page, each
        /// kPageScrollAmount more is one older page, and values down to -kPageScrollAmount count
        /// toward closing.
        /// </summary>
        float wheelDeltaY = 0;
        /// <summary>
        /// isShowBacklog tracks whether this component opened the backlog; canShowBacklog is
        /// cleared while the overlay is hidden, so scrolling and the backlog button do nothing
        /// then.
        /// </summary>
        bool isShowBacklog = false;
        bool canShowBacklog = true;

        /// <summary>
        /// Message overlay alpha saved when the overlay is hidden and put back on the next tap.
        /// </summary>
        float messageOverlayAlpha;

        /// <summary>
        /// Choice button groups; their alpha is saved in the fields below while the backlog hides
        /// them and restored when it closes.
        /// </summary>
        public CanvasGroup if2;
        public CanvasGroup if3;
        public CanvasGroup if4;

        float if2Alpha;
        float if3Alpha;
        float if4Alpha;

        /// <summary>
        /// Picks which tap handler Space and Return call in Update.
        /// </summary>
        bool isHideOverlay;

        /// <summary>
        /// Full-screen state recorded before leaving for the Option scene; the scenario Main
        /// compares it with Screen.fullScreen on return and then updates it.
        /// </summary>
        public static bool enableFullScreenAtLast;

        public CanvasGroup canvasGroupSystemStandalone;
        public CanvasGroup canvasGroupSystemAndroid;

        /// <summary>
        /// The system menu group these methods actually control; Awake deactivates the standalone
        /// group and always uses the Android one.
        /// </summary>
        CanvasGroup canvasGroupSystem;

        void Awake()
        {
            canvasGroup = this.GetComponent<CanvasGroup>();

            scriptEngine = GameObject.FindWithTag("ScriptEngine").GetComponent<ScriptEngine.Engine>();

            // Attaches the normal tap handler to the first PointerDown entry only; a trigger
            // without such an entry gets no tap handling.
            foreach (var entry in diplayEvent.delegates)
            {
                if (entry.eventID == EventTriggerType.PointerDown)
                {
                    entry.callback.AddListener(OnPointerDownDisplay);
                    break;
                }
            }

            // 基本はInteractionCanvas非表示から始まるので
            Common.SetAlpha(canvasGroup, 0f);

            canvasGroupSystemStandalone.gameObject.SetActive(false);
            canvasGroupSystem = canvasGroupSystemAndroid;
        }

        // Update is called once per frame
        void Update()
        {
            // Space and Return act as a tap only while the interaction canvas accepts raycasts,
            // and the handler follows isHideOverlay so it matches whichever listener is attached.
            if (canvasGroup.blocksRaycasts)
            { // TapDisplayが反応できる状態
                if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
                {
                    if (!isHideOverlay)
                        OnPointerDownDisplay(null);
                    else
                        OnPointerDownDisplayAtOverlayHidden(null);
                }
            }

            if (isShowBacklog)
            {
                // scrollの数を大きくしたくてkPageScrollAmountで割っています
                // でもそのままだと扱いにくいので、同じ大きさのものに変換して使います。

                // kPageScrollAmountで割った状態で「−」になっていたら0で止める
                BacklogInfo info = scriptEngine.GetBacklogInfo();

                int maxPage = info.pageTotal - 1;

                // With pageTotal 5, maxPage is 4; wheelDeltaY 5 gives (int)2.5 = 2, so currentPage
                // 2, and wheelDeltaY 20 gives 10, capped at 4, so currentPage 0. The cast
                // truncates toward zero, so wheelDeltaY -1 still gives page 4.
                info.currentPage = maxPage - Mathf.Min((int)(wheelDeltaY / kPageScrollAmount), maxPage);

                // A single page shows neither arrow, the newest page only Prev (toward older
                // pages), the oldest only Next, and any page between shows both.
                if (maxPage == 0)
                {
                    EnableBacklogPagePrev(false);
                    EnableBacklogPageNext(false);
                }
                else if (info.currentPage == maxPage)
                {
                    EnableBacklogPagePrev(true);
                    EnableBacklogPageNext(false);
                }
                else if (info.currentPage == 0)
                {
                    EnableBacklogPagePrev(false);
                    EnableBacklogPageNext(true);
                }
                else
                {
                    EnableBacklogPagePrev(true);
                    EnableBacklogPageNext(true);
                }
            }
        }

        /// <summary>
        /// Toggles input on the interaction canvas without changing its alpha.
        /// </summary>
        public void Enable(bool enable)
        {
            canvasGroup.interactable = enable;
            canvasGroup.blocksRaycasts = enable;
        }

        public void EnableSystem(bool enable)
        {
            canvasGroupSystem.interactable = enable;
            canvasGroupSystem.blocksRaycasts = enable;
        }

        /// <summary>
        /// Normal tap handler. If the backlog is open, it first clears the local backlog state and
        /// restores the choice alphas saved when it opened, then passes the tap to the engine; both
        /// mode buttons are made pressable again because the skip and auto handlers leave the
        /// active mode's button disabled.
        /// </summary>
        public void OnPointerDownDisplay(BaseEventData data)
        {
            // 表示停止
            if (isShowBacklog)
            {
                isShowBacklog = false;
                this.wheelDeltaY = 0;
                EnableBacklogPagePrev(false);
                EnableBacklogPageNext(false);
                this.if2.alpha = if2Alpha;
                this.if3.alpha = if3Alpha;
                this.if4.alpha = if4Alpha;
            }

            scriptEngine.OnClickDisplay();

            // Interaction GUIを復活させる
            skipButton.interactable = true;
            autoButton.interactable = true;
        }

        /// <summary>
        /// Tap handler while the overlay is hidden: undoes OnPointerDownHideOverlayButton step by
        /// step and reattaches the normal handler, so this tap does not advance the script but the
        /// next one does.
        /// </summary>
        public void OnPointerDownDisplayAtOverlayHidden(BaseEventData data)
        {
            Common.SetAlpha(canvasGroup, 1f);

            // While the current command is a choice, the message overlay keeps the zero alpha set
            // when it was hidden.
            if (!scriptEngine.IsCurrentCommandIf())
            {
                Common.SetAlpha(GameObject.FindWithTag("UI_MessageOverlay").GetComponent<CanvasGroup>(), messageOverlayAlpha);
            }

            canShowBacklog = true;

            // メニューボタンを押せるように
            canvasGroupSystem.blocksRaycasts = true;
            // IF選択肢を押せるように
            if2.blocksRaycasts = true;
            if3.blocksRaycasts = true;
            if4.blocksRaycasts = true;

            // イベントを戻す
            foreach (var entry in diplayEvent.delegates)
            {
                if (entry.eventID == EventTriggerType.PointerDown)
                {
                    entry.callback.RemoveAllListeners();
                    entry.callback.AddListener(OnPointerDownDisplay);
                    break;
                }
            }

            isHideOverlay = false;
            // Releases the interrupt that was set when the overlay was hidden.
            scriptEngine.InterruptCommand(false);
        }


        // マウス・ホイールのスクロール
        public void OnScrollDisplay(BaseEventData data)
        {
            if (!canShowBacklog)
                return;

            PointerEventData pointerEventData = (PointerEventData)data;
            wheelDeltaY += pointerEventData.scrollDelta.y;

            // Closed backlog: negative scroll is discarded, so only upward scroll opens it.
            if (!scriptEngine.IsShowBacklog())
            {
                // 非表示状態で
                wheelDeltaY = Mathf.Max(wheelDeltaY, 0);

                // 上スクロールで次へ
                if (0 < wheelDeltaY)
                {
                    // 表示へ
                    bool success = scriptEngine.EnableBacklog(true, () =>
                    {
                        EnableSystem(true);
                        if2.blocksRaycasts = true;
                        if3.blocksRaycasts = true;
                        if4.blocksRaycasts = true;
                    });

                    // On success, the system menu is disabled and the choice alphas are saved and
                    // then zeroed with raycasts off; on failure, the scroll is dropped so it
                    // cannot build up.
                    if (success)
                    {
                        EnableSystem(false);
                        isShowBacklog = true;

                        EnableBacklogPagePrev(true);
                        EnableBacklogPageNext(true);

                        this.if2Alpha = if2.alpha;
                        this.if3Alpha = if3.alpha;
                        this.if4Alpha = if4.alpha;

                        this.if2.alpha = 0;
                        this.if3.alpha = 0;
                        this.if4.alpha = 0;
                        this.if2.blocksRaycasts = false;
                        this.if3.blocksRaycasts = false;
                        this.if4.blocksRaycasts = false;
                    }
                    else
                    {
                        wheelDeltaY = 0;
                    }
                }
            }
            else
            {
                // kPageScrollAmountで割った状態で「−」になっていたら0で止める

                // 下スクロールで非表示へ
                if (wheelDeltaY <= -kPageScrollAmount)
                {
                    // 履歴非表示へ
                    scriptEngine.EnableBacklog(false, null);
                    EnableSystem(true);
                    wheelDeltaY = 0;
                    isShowBacklog = false;
                    EnableBacklogPagePrev(false);
                    EnableBacklogPageNext(false);

                    this.if2.alpha = this.if2Alpha;
                    this.if3.alpha = this.if3Alpha;
                    this.if4.alpha = this.if4Alpha;
                }

                BacklogInfo info = scriptEngine.GetBacklogInfo();
                int maxPage = info.pageTotal - 1;

                // Keeps the sum between the close threshold and the oldest page: with pageTotal 3,
                // the range is -2 to 2 * 2 = 4.
                wheelDeltaY = Mathf.Clamp(wheelDeltaY, -kPageScrollAmount, maxPage * kPageScrollAmount);
            }
        }

        /// <summary>
        /// Skip and auto exclude each other here: the active mode's button becomes unpressable, and
        /// the other mode's button becomes pressable again.
        /// </summary>
        public void OnPointerDownSkipButton()
        { // SKIPボタンを押した
            // The return value is whether skip is on after toggling.
            bool skipAtNow = scriptEngine.ToggleSkipText();
            skipButton.interactable = !skipAtNow;
            autoButton.interactable = true;

            Common.PlaySysSEDecided();
        }

        public void OnPointerDownAutoButton()
        { // AUTOボタンを押した
            bool skipAtNow = scriptEngine.ToggleAutoText();
            autoButton.interactable = !skipAtNow;
            skipButton.interactable = true;

            Common.PlaySysSEDecided();
        }

        public void OnPointerDownSaveButton()
        { // SAVEボタンを押した
            // The screen is captured before input is blocked and the engine is interrupted.
            Persistent.SaveScreenCapture(this, -1);

            // Leave-scene sequence shared with Load and Config: block input, stop skip and auto,
            // then interrupt the running command.
            Enable(false);
            scriptEngine.EnableSkipText(false);
            scriptEngine.EnableAutoText(false);
            scriptEngine.InterruptCommand(true);

            // Read by the scenario Main on return: true here and false in Load, so arriving from
            // SaveLoad after a save is not treated as a load.
            StaticData.Instance().isSaveScene = true;

            Switcher sw = GameObject.FindWithTag("SceneManager").GetComponent<Switcher>();

            // Action handed to ChangeScene; it deactivates the engine.
            Action action = () =>
            {
                scriptEngine.SetActive(false);
            };

            // Uses 1-second fade arguments; the voice stop below uses the same duration.
            sw.ChangeScene("SaveLoad", 1f, 1f, action);

            Common.PlaySysSEDecided();

            // sw.ChangeScene と同じタイミングでフェードアウトしているので、同時に待つ
            SoundPlayer.Instance().StopVoice(1f);
        }

        public void OnPointerDownLoadButton()
        { // LOADボタンを押した
            Enable(false);
            scriptEngine.EnableSkipText(false);
            scriptEngine.EnableAutoText(false);
            scriptEngine.InterruptCommand(true);

            // False marks this trip as a load, as opposed to the save handler.
            StaticData.Instance().isSaveScene = false;

            Switcher sw = GameObject.FindWithTag("SceneManager").GetComponent<Switcher>();

            Action action = () =>
            {
                scriptEngine.SetActive(false);
            };

            sw.ChangeScene("SaveLoad", 1f, 1f, action);

            Common.PlaySysSEDecided();

            // sw.ChangeScene と同じタイミングでフェードアウトしているので、同時に待つ
            SoundPlayer.Instance().StopVoice(1f);
        }

        public void OnPointerDownConfigButton()
        { // CONFIGボタンを押した
            Enable(false);
            scriptEngine.EnableSkipText(false);
            scriptEngine.EnableAutoText(false);
            scriptEngine.InterruptCommand(true);

            Switcher sw = GameObject.FindWithTag("SceneManager").GetComponent<Switcher>();

            Action action = () =>
            {
                scriptEngine.SetActive(false);
            };

            sw.ChangeScene("Option", 1f, 1f, action);

            Common.PlaySysSEDecided();

            // sw.ChangeScene と同じタイミングでフェードアウトしているので、同時に待つ
            SoundPlayer.Instance().StopVoice(1f);

            // OptionSceneに移動する前の状態を保存しておく
            enableFullScreenAtLast = Screen.fullScreen;
        }

        /// <summary>
        /// Opens the backlog without touching wheelDeltaY, so the page shown follows the sum left
        /// from earlier scrolling, which is 0 (the newest page) after any close.
        /// </summary>
        public void OnPointerDownBacklogButton()
        { // BACKLOGボタンを押した
            if (!canShowBacklog)
                return;

            bool success = scriptEngine.EnableBacklog(true, () =>
            {
                EnableSystem(true);
                if2.blocksRaycasts = true;
                if3.blocksRaycasts = true;
                if4.blocksRaycasts = true;
            });

            if (success)
            {
                isShowBacklog = true;

                EnableBacklogPagePrev(true);
                EnableBacklogPageNext(true);

                EnableSystem(false);
                if2.blocksRaycasts = false;
                if3.blocksRaycasts = false;
                if4.blocksRaycasts = false;

                this.if2Alpha = if2.alpha;
                this.if3Alpha = if3.alpha;
                this.if4Alpha = if4.alpha;

                this.if2.alpha = 0;
                this.if3.alpha = 0;
                this.if4.alpha = 0;
                this.if2.blocksRaycasts = false;
                this.if3.blocksRaycasts = false;
                this.if4.blocksRaycasts = false;

                // The decide sound plays only when the engine accepted the request.
                Common.PlaySysSEDecided();
            }
        }

        /// <summary>
        /// Hides both overlays and blocks everything except the tap area, whose listener is swapped
        /// so that the next tap restores the overlays.
        /// </summary>
        public void OnPointerDownHideOverlayButton()
        { // HIDEボタンを押した
            CanvasGroup mesOver = GameObject.FindWithTag("UI_MessageOverlay").GetComponent<CanvasGroup>();
            // Saved before zeroing so the restore returns the overlay's own alpha.
            messageOverlayAlpha = mesOver.alpha;

            // オーバーレイ全部を隠す
            Common.SetAlpha(canvasGroup, 0f);
            Common.SetAlpha(mesOver, 0f);

            canShowBacklog = false;

            // システムボタンが押せなくする
            canvasGroupSystem.blocksRaycasts = false;
            // IF選択肢を押せないように
            if2.blocksRaycasts = false;
            if3.blocksRaycasts = false;
            if4.blocksRaycasts = false;

            isHideOverlay = true;

            // ディスプレイタップイベントを上書きしておく
            foreach (var entry in diplayEvent.delegates)
            {
                if (entry.eventID == EventTriggerType.PointerDown)
                {
                    entry.callback.RemoveAllListeners();
                    entry.callback.AddListener(OnPointerDownDisplayAtOverlayHidden);
                    break;
                }
            }

            // Skip and auto stay off and the engine stays interrupted while the overlay is hidden;
            // the restoring tap releases the interrupt.
            scriptEngine.EnableSkipText(false);
            scriptEngine.EnableAutoText(false);
            scriptEngine.InterruptCommand(true);

            Common.PlaySysSEDecided();
        }

        /// <summary>
        /// Forwards the chosen choice button's id to the engine.
        /// </summary>
        public void OnPointerDownIfButton(int id)
        {
            scriptEngine.OnClickIfButton(id);
        }

        /// <summary>
        /// Shows or hides the arrow, with blocksRaycasts following, so a hidden arrow cannot be
        /// clicked.
        /// </summary>
        public void EnableBacklogPagePrev(bool enable)
        {
            Common.SetAlpha(backlogPagePrev, enable ? 1f : 0f);
            backlogPagePrev.blocksRaycasts = enable;
        }

        public void EnableBacklogPageNext(bool enable)
        {
            Common.SetAlpha(backlogPageNext, enable ? 1f : 0f);
            backlogPageNext.blocksRaycasts = enable;
        }

        /// <summary>
        /// Moves one page toward the newest by lowering the sum by kPageScrollAmount, floored at
        /// -kPageScrollAmount; Update applies the new page on the next frame.
        /// </summary>
        public void OnPointerDownBacklogPageNext()
        {
            wheelDeltaY -= kPageScrollAmount;
            wheelDeltaY = Mathf.Max(wheelDeltaY, -kPageScrollAmount);
        }

        /// <summary>
        /// Moves one page older, capped at the oldest: with pageTotal 4, the cap is 3 * 2 = 6,
        /// which Update maps to page 0.
        /// </summary>
        public void OnPointerDownBacklogPagePrev()
        {
            wheelDeltaY += kPageScrollAmount;

            // kPageScrollAmountで割った状態で「−」になっていたら0で止める
            BacklogInfo info = scriptEngine.GetBacklogInfo();
            int maxPage = info.pageTotal - 1;

            wheelDeltaY = Mathf.Min(wheelDeltaY, maxPage * kPageScrollAmount);
        }
    }
}
