/*
 * Makes the children of a choice row behave like radio buttons. Hovering shows an item at 0.6
 * alpha with a sound, leaving hides it again, and pressing shows it at full alpha. Each row has a
 * static field holding its chosen item, so a press resets the previous item before taking its
 * place, and Option.Main reads these statics when saving. A press with null event data, as
 * Option.Main's Start sends, selects silently.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scene.Option
{
    public class SelectBehaviour : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// A chosen item ignores hover, exit and repeated presses.
        /// </summary>
        bool isCurrent = false;
        const float mouseoverAlpha = 0.6f;
        const float selectedAlpha = 1.0f;

        /// <summary>
        /// These statics outlive the scene. The checks below use Unity's object truth test, so a
        /// reference left over from a destroyed scene counts as empty and is not reset.
        /// </summary>
        public static SelectBehaviour currentNormal;
        public static SelectBehaviour currentAlready;
        public static SelectBehaviour currentAutoMode;
        public static SelectBehaviour currentSkipSystem;
        public static SelectBehaviour currentDisplaySize;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (isCurrent) return;

            Common.SetAlpha(GetComponent<Image>(), mouseoverAlpha);
            Common.PlaySysSESelected();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (isCurrent) return;

            Common.SetAlpha(GetComponent<Image>(), 0.0f);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (isCurrent) return;
            // A press on an item whose parent is named DisplaySize returns here, before any state
            // changes.
            if (transform.parent.name == "DisplaySize") return;

            isCurrent = true;

            Common.SetAlpha(GetComponent<Image>(), selectedAlpha);

            // The parent's name picks the row. A parent that is not listed leaves the item marked
            // current without making it any row's selection.
            switch (transform.parent.name)
            {
                case ("TextSpeedNormal"):
                    if (currentNormal) currentNormal.Reset();
                    currentNormal = this;
                    break;
                case ("TextSpeedAlready"):
                    if (currentAlready) currentAlready.Reset();
                    currentAlready = this;
                    break;
                case ("TextSpeedAutoMode"):
                    if (currentAutoMode) currentAutoMode.Reset();
                    currentAutoMode = this;
                    break;
                case ("SkipSystem"):
                    if (currentSkipSystem) currentSkipSystem.Reset();
                    currentSkipSystem = this;
                    break;
                case ("DisplaySize"):
                    if (currentDisplaySize) currentDisplaySize.Reset();
                    currentDisplaySize = this;
                    if (eventData == null) break;
                    bool isFullScreen = this.gameObject.name == "FullScreen";
                    Screen.fullScreen = isFullScreen;
                    if (isFullScreen)
                    {
                        int width = Screen.currentResolution.width;
                        int height = Screen.currentResolution.height;
                        float ratio = float.Parse(((float)width / height).ToString("F2"));
                        float inv = float.Parse(((float)height / width).ToString("F2"));
                        float std_ratio = float.Parse((4.0f / 3.0f).ToString("F2"));
                        float std_inv = float.Parse((3.0f / 4.0f).ToString("F2"));
                        if (ratio < std_ratio)
                        {
                            // -- 横幅の広さが基準より狭い場合
                            Screen.SetResolution(width, (int)(width * std_inv), true);
                        }
                        else if (inv < std_inv)
                        {
                            // -- 縦高の広さが基準より狭い場合
                            Screen.SetResolution((int)(height * std_ratio), height, true);
                        }
                        else
                        {
                            // -- ディスプレイの画面の縦横比が基準と同等以上の広さである場合
                            int resolutionCount = Screen.resolutions.Length;
                            Screen.SetResolution(
                                Screen.resolutions[resolutionCount - 1].width,
                                Screen.resolutions[resolutionCount - 1].height,
                                true
                            );
                        }
                    }
                    else
                    {
                        Screen.SetResolution(800, 600, false);
                    }
                    break;
            }

            if (eventData != null) Common.PlaySysSEDecided();
        }

        /// <summary>
        /// Clears the chosen mark and hides the item; it is called when another item in the same
        /// row is chosen.
        /// </summary>
        public void Reset()
        {
            isCurrent = false;
            Common.SetAlpha(GetComponent<Image>(), 0.0f);
        }

        /// <summary>
        /// These setters replace a row's selection without resetting the old item or marking the
        /// new one current.
        /// </summary>
        public static void SetCurrentTextSpeedNormal(SelectBehaviour t)
        {
            currentNormal = t;
        }

        public static void SetCurrentTextSpeedAlready(SelectBehaviour t)
        {
            currentAlready = t;
        }

        public static void SetCurrentTextSpeedAutoMode(SelectBehaviour t)
        {
            currentAutoMode = t;
        }
    }
}
