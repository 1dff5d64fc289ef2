/*
 * Runs one CG gallery page. System flags unlock its thumbnails on wake, and a tap plays a
 * blackout-and-fade viewer that shows one or more still images. Animator states swap the page with
 * the Kitou gallery or hand control back to Top. Input to the page is cut with Enable(false) as
 * each action starts and restored only when the matching sequence ends, so overlapping taps can't
 * start a second viewer. The newStill/oldStill pair works as a crossfade: each new image fades in
 * over the previous one, which is then copied into oldStill at full alpha.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Utility;


namespace Scene.Extra
{
    public class CGModeAI : MonoBehaviour
    {
        /// <summary>
        /// Duration in seconds of every fade in the viewer; each still costs one fade-in, and the
        /// exit costs two fades in a row.
        /// </summary>
        const float fadeTime = 0.5f;


        public Image blackout;
        public Image background;
        public Sprite backgroundSprite1;
        public Sprite backgroundSprite2;

        public Image oldStill;
        public Image newStill;

        public CanvasGroup buttonCanvasGroup;
        public Button kitoucgButton;

        public Top topScript;
        public Animator animatorCGModeKitou;


        /// <summary>
        /// Indexed by the thumbnail number passed to OnPointerDownCGThumbnail, so index 2 opens
        /// "cg06" and index 3 plays "cg03a" then "cg03b". An empty string ends a row early, and a
        /// number outside 0..5 throws IndexOutOfRangeException when the viewer reaches the foreach.
        /// </summary>
        static readonly string[][] stillPathsForAI = {
            new[] { "cg01", "" },
            new[] { "cg02", "" },
            new[] { "cg06", "" },
            new[] { "cg03a", "cg03b" },
            new[] { "cg04", "" },
            new[] { "cg05", "" },
        };



        void Awake()
        {
            // Thumbnails whose flag is not set keep whatever interactivity the scene gives them;
            // transform.Find returns null for a missing child path, and GetComponent would then
            // throw.
            if (Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CG_OPEN_6)) { //cg03
                var cg = transform.Find("Thumbnails/CG03").GetComponent<CanvasGroup>();
                cg.interactable = true;
                cg.blocksRaycasts = true;
            }
            if (Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CG_OPEN_5)) { //cg06
                var cg = transform.Find("Thumbnails/CG06").GetComponent<CanvasGroup>();
                cg.interactable = true;
                cg.blocksRaycasts = true;
            }
        }

        public void CallbackEnterAnimationStart()
        {
            // Random.value lies in 0..1, so the product truncates to 0..100 and its parity picks
            // the sprite; 0.37 gives 37, which is odd, so backgroundSprite2 is used.
            background.sprite = (((int)(Random.value * 100f) % 2) == 0)
                ? backgroundSprite1
                : backgroundSprite2;

            // Moves this layout to sibling index 2 under its parent, so it draws over the siblings
            // with lower indexes.
            transform.SetSiblingIndex(2);
        }

        public void CallbackEnterAnimationEnd()
        {
            // The Kitou gallery is deactivated only now, after this page has finished entering, so
            // it stays active underneath during the transition.
            Enable(true);
            animatorCGModeKitou.gameObject.SetActive(false);
        }

        public void CallbackLeaveAnimationEnd()
        {
            // Gives input back to the Top menu, which Top.ToCGMode switched off before opening
            // this page.
            topScript.Enable(true);

            gameObject.SetActive(false);
        }

        public void Enable(bool enable)
        {
            // Setting interactable and blocksRaycasts together turns off both Selectable
            // interaction and pointer hits for every child of this CanvasGroup.
            var cg = GetComponent<CanvasGroup>();
            cg.interactable = enable;
            cg.blocksRaycasts = enable;
        }

        public void OnPointerDownCGThumbnail(int no)
        {
            // Input is cut before the viewer starts; ViewStillEnd turns it back on after the last
            // fade.
            Common.PlaySysSEDecided();
            Enable(false);
            StartCoroutine(ViewStill(no));
        }

        public void ToCGModeKitou()
        {

            // Nothing here hides this page; it stays active while the Kitou page plays its "Enter"
            // state.
            Common.PlaySysSEDecided();
            Enable(false);
            animatorCGModeKitou.gameObject.SetActive(true);
            animatorCGModeKitou.Play("Enter");
        }

        public void ToPrevious()
        {
            Common.PlaySysSEDecided();
            Enable(false);
            // Plays this layout's own "Leave" state; CallbackLeaveAnimationEnd then restores Top
            // and deactivates this object.
            var animator = GetComponent<Animator>();
            animator.Play("Leave");
        }

        /// <summary>
        /// Fades the blackout in while the buttons fade out, then shows each non-empty name in the
        /// row, then starts ViewStillEnd without waiting for it. Row {"cg01",""} shows one image
        /// and breaks at the empty string; {"cg03a","cg03b"} shows two, the second fading in over
        /// the first.
        /// </summary>
        IEnumerator ViewStill(int no)
        {
            // The blackout must be active before its alpha is raised; ViewStillEnd deactivates it
            // again at the end.
            blackout.gameObject.SetActive(true);

            yield return StartCoroutine(Common.LerpWithTimeCoroutine(0f, 1f, fadeTime, t =>
            {
                Common.SetAlpha(blackout, t);

                Common.SetAlpha(buttonCanvasGroup, 1f - t);
            }));

            foreach (var filename in stillPathsForAI[no])
            {
                // The empty string works as a terminator, so no load is attempted for it.
                if (string.IsNullOrEmpty(filename)) break;

                // 画像読み込み
                newStill.sprite = LoadSprite("Texture/StillImage/" + filename);

                yield return StartCoroutine(Common.LerpWithTimeCoroutine(0f, 1f, fadeTime, t =>
                {
                    Common.SetAlpha(newStill, t);
                }));

                // Passes CoroutineUtil.WaitForCondition a condition that holds in any frame where
                // no key went down.
                yield return StartCoroutine(CoroutineUtil.WaitForCondition(() => !Input.anyKeyDown));

                // Copying the shown sprite into oldStill at full alpha keeps it visible beneath
                // newStill when the next image in the row fades in from 0.
                Common.SetAlpha(oldStill, 1f);
                oldStill.sprite = newStill.sprite;
            }

            // Started rather than yielded, so ViewStill finishes at once and the exit fades run on
            // their own.
            StartCoroutine(ViewStillEnd());
        }

        /// <summary>
        /// Fades both still layers out together, then fades the blackout out while the buttons
        /// return; input comes back through Enable(true) only after both fades.
        /// </summary>
        IEnumerator ViewStillEnd()
        {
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
                // Runs after the last fade step, so the blackout stays active until it is fully
                // transparent.
                blackout.gameObject.SetActive(false);
            }));
            Enable(true);
        }

        Sprite LoadSprite(string path)
        {
            // The sprite rectangle comes from the config's bgWidth and bgHeight rather than from
            // the texture, so every still is cut to that size and the rectangle must fit inside
            // the loaded texture. Vector2.zero puts the pivot at the bottom-left corner.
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
