/*
 * Drives the second CG gallery page, built the same way as the AI page. System flags unlock its
 * two thumbnails on wake, and a tap runs a fade-to-black viewer that walks through a row of still
 * images. Animator states swap it with the AI page or hand control back to Top. Enable(false) is
 * called as each action begins, and Enable(true) only when its sequence completes. Unlike the AI
 * page, it doesn't pick a random background.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Utility;


namespace Scene.Extra
{
    public class CGModeKitou : MonoBehaviour
    {
        /// <summary>
        /// Seconds for each fade; a row of five stills takes one fade per image plus the entry fade
        /// and two exit fades.
        /// </summary>
        const float fadeTime = 0.5f;


        public Image blackout;
        public Image oldStill;
        public Image newStill;

        public CanvasGroup buttonCanvasGroup;
        public Button changeCGModeButton;

        public Top topScript;
        public Animator animatorCGModeAI;


        /// <summary>
        /// Row 0 shows cg08a then cg08b; row 1 shows five images in order. Every row here ends with
        /// an empty string, which stops the loop, and any number other than 0 or 1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        static readonly string[][] stillPathsForKitou = {
            new[] { "cg08a", "cg08b", "" },
            new[] { "cg07a", "cg07b", "cg07c", "cg07d", "cg07e", "" },
        };



        void Awake()
        {
            // Flag CG_OPEN_7 opens thumbnail CG07 and CG_OPEN_8 opens CG08; Find returns null for
            // a missing path, and GetComponent would then throw.
            if (Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CG_OPEN_7)) { //cg07
                var cg = transform.Find("Thumbnails/CG07").GetComponent<CanvasGroup>();
                cg.interactable = true;
                cg.blocksRaycasts = true;
            }
            if (Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CG_OPEN_8)) { // cg08
                var cg = transform.Find("Thumbnails/CG08").GetComponent<CanvasGroup>();
                cg.interactable = true;
                cg.blocksRaycasts = true;
            }
        }

        public void CallbackEnterAnimationStart()
        {
            // Sibling index 2 puts this page in front of lower-index siblings while it enters.
            transform.SetSiblingIndex(2);
        }

        public void CallbackEnterAnimationEnd()
        {
            // The AI page is deactivated only after this page has fully entered, so it stays
            // active behind the transition.
            Enable(true);
            animatorCGModeAI.gameObject.SetActive(false);
        }

        public void CallbackLeaveAnimationEnd()
        {
            // Returns input to Top, which was turned off in Top.ToCGMode.
            topScript.Enable(true);

            gameObject.SetActive(false);
        }

        public void Enable(bool enable)
        {
            // Turning off interactable and blocksRaycasts together stops both Selectable
            // interaction and pointer hits for all children.
            var cg = GetComponent<CanvasGroup>();
            cg.interactable = enable;
            cg.blocksRaycasts = enable;
        }

        public void OnPointerDownCGThumbnail(int no)
        {
            Common.PlaySysSEDecided();
            // Input stays locked until ViewStillEnd finishes, so a second thumbnail tap can't
            // start a parallel viewer.
            Enable(false);
            StartCoroutine(ViewStill(no));
        }


        public void ToCGModeAI()
        {
            Common.PlaySysSEDecided();
            // Nothing here hides this page; it stays active while the other page plays "Enter".
            Enable(false);
            animatorCGModeAI.gameObject.SetActive(true);
            animatorCGModeAI.Play("Enter");
        }

        public void ToPrevious()
        {
            Common.PlaySysSEDecided();
            Enable(false);
            // CallbackLeaveAnimationEnd finishes the exit once "Leave" has played.
            var animator = GetComponent<Animator>();
            animator.Play("Leave");
        }

        /// <summary>
        /// Follows the same three steps as the AI viewer: blackout in with buttons out, each image
        /// faded in over the last, then ViewStillEnd started without being awaited.
        /// </summary>
        IEnumerator ViewStill(int no)
        {
            blackout.gameObject.SetActive(true);

            yield return StartCoroutine(Common.LerpWithTimeCoroutine(0f, 1f, fadeTime, t =>
            {
                Common.SetAlpha(blackout, t);

                Common.SetAlpha(buttonCanvasGroup, 1f - t);
            }));

            foreach (var filename in stillPathsForKitou[no])
            {
                // The trailing empty string ends the row here.
                if (string.IsNullOrEmpty(filename)) break;

                // 画像読み込み
                newStill.sprite = LoadSprite("Texture/StillImage/" + filename);

                yield return StartCoroutine(Common.LerpWithTimeCoroutine(0f, 1f, fadeTime, t =>
                {
                    Common.SetAlpha(newStill, t);
                }));

                // The condition handed to WaitForCondition is true for any frame in which no key
                // went down.
                yield return StartCoroutine(CoroutineUtil.WaitForCondition(() => !Input.anyKeyDown));

                // The current image moves into oldStill at full alpha, so the next newStill fades
                // in over it instead of over black.
                Common.SetAlpha(oldStill, 1f);
                oldStill.sprite = newStill.sprite;
            }

            // Not yielded, so the exit fades run as a separate coroutine.
            StartCoroutine(ViewStillEnd());
        }

        IEnumerator ViewStillEnd()
        {
            // The stills fade out first, then the blackout, and input returns only after both.
            yield return StartCoroutine(Common.LerpWithTimeCoroutine(1f, 0f, fadeTime, t =>
            {
                Common.SetAlpha(newStill, t);
                Common.SetAlpha(oldStill, t);
            }));

            yield return StartCoroutine(Common.LerpWithTimeCoroutine(1f, 0f, fadeTime, t =>
            {
                Common.SetAlpha(blackout, t);

                Common.SetAlpha(buttonCanvasGroup, 1f - t);
            }, () =>
            {
                // Deactivation waits for the end callback so the blackout is fully transparent
                // first.
                blackout.gameObject.SetActive(false);
            }));
            Enable(true);
        }

        Sprite LoadSprite(string path)
        {
            // The rectangle comes from the config's bgWidth and bgHeight and must fit within the
            // loaded texture; Vector2.zero sets the pivot to the bottom-left corner.
            var configAccessor = Singleton<ConfigAccessor>.Instance();
            var config = configAccessor.Get();

            return Sprite.Create(
                (Texture2D)Resources.Load(path),
                new Rect(0, 0, config.bgWidth, config.bgHeight),
                Vector2.zero
            );
        }
    }

}  // namespace scene.extra
