/*
 * Cross-fades to a new background image: the new one is created transparent among the image
 * panel's children, faded in, and then the old one is destroyed. Live play hides the message
 * overlay first. During load, ProcessAtLoad only records the background id in param.reservedBgId.
 * ProcessAtPostLoad later builds that background fully opaque in one step, so only the last
 * replayed id is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ScriptEngine.Command
{
    /// <summary>
    /// 背景を表示するコマンドです
    /// </summary>
    public sealed class ShowBg : Base, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            yield return StartCoroutine(new HideMessageOverlay().Process(null, param, result));

            // The fade time is args[0] seconds, read with the invariant culture; skipping uses the
            // configured skip fade time instead.
            float duration = param.isSkipText ? Utility.Singleton<ConfigAccessor>.Instance().Get().charaFadeTimeSkip : float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture);
            int bg_id = int.Parse(args[1]);

            // Null when no background exists yet; the lookup happens before the new background is
            // added.
            GameObject background = GameObject.FindWithTag("SEngine_Background");

            GameObject new_background = (GameObject)Instantiate(Resources.Load("Prefab/Background"));
            Image image = new_background.GetComponent<Image>();
            Common.SetAlpha(image, 0.0f);
            image.sprite = Parameter.GetBackgroundById(bg_id);

            // Sized to the sprite's own rect; for example, a 1920×1080 sprite gives a 1920×1080
            // image.
            image.rectTransform.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);

            new_background.transform.SetParent(param.presentation.imagePanel.transform);
            // Index 1 places the new image just after the first child when a background exists,
            // and index 0 otherwise; later siblings draw on top.
            new_background.transform.SetSiblingIndex(background == null ? 0 : 1);

            new_background.transform.localPosition = Vector3.zero;
            new_background.transform.localScale = Vector3.one;

            yield return StartCoroutine(Common.LerpWithTimeCoroutine(0.0f, 1.0f, duration,
                (value) => { Common.SetAlpha(image, value); }));

            if (background != null)
            {
                // The old background is removed only after the fade completes.
                DestroyImmediate(background);
            }
        }

        /// <summary>
        /// processを実行します(ロード用)
        /// </summary>
        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            new HideMessageOverlay().ProcessAtLoad(null, param, result);

            int bg_id = int.Parse(args[1]);
            // Only the id is kept, and each replayed ShowBg overwrites it, so post-load builds the
            // last one.
            param.reservedBgId = bg_id;
        }

        /// <summary>
        /// 描画後に背景を表示する
        /// </summary>
        public void ProcessAtPostLoad(ScriptEngine.Structures.CommandParameter param)
        {
            // -1 means no background was reserved during replay.
            if (param.reservedBgId == -1)
            {
                return;
            }

            GameObject new_background = (GameObject)Instantiate(Resources.Load("Prefab/Background"));
            Image image = new_background.GetComponent<Image>();
            Common.SetAlpha(image, 1.0f);
            image.sprite = Parameter.GetBackgroundById(param.reservedBgId);

            image.rectTransform.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);

            new_background.transform.SetParent(param.presentation.imagePanel.transform);

            // Placed first among the panel's children, so the other images draw above it.
            new_background.transform.SetSiblingIndex(0);

            new_background.transform.localPosition = Vector3.zero;
            new_background.transform.localScale = Vector3.one;
        }
    }
}
