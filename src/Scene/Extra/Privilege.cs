/*
 * Offers an unlockable wallpaper. The button hides itself unless its system flag is set. A tap
 * writes the bundled texture as a PNG into a folder beside the game data, opens that folder, and
 * fades in a notice that a further tap fades out again.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;


namespace Scene.Extra
{
    public class Privilege : MonoBehaviour, IPointerDownHandler
    {
        public GameObject layoutNotification;
        public Texture2D wallpaper;


        void Awake()
        {
            // Deactivating in Awake keeps the button from being seen or clicked without the flag.
            if (!Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.PRIVILEGE_WALLPAPER))
            {
                gameObject.SetActive(false);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Common.PlaySysSEDecided();
            // Application.dataPath plus "/.." puts the Wallpaper folder one level above the data
            // directory.
            var directory = Application.dataPath + "/../Wallpaper";
            var file = directory + "/Wallpaper.png";
            Debug.Log(directory);
            Debug.Log(file);

            // The PNG is written only when the file is absent, so an existing file is left
            // untouched, and the folder is opened either way. EncodeToPNG needs the texture to be
            // readable.
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(directory);
                var bytes = wallpaper.EncodeToPNG();
                File.WriteAllBytes(file, bytes);
            }
            Common.ShowExplorer(directory);

            StartCoroutine(Notification());
        }

        public void OnPointerDownDisplay()
        {
            var cg = layoutNotification.GetComponent<CanvasGroup>();
            // Only a fully faded-in notice can be dismissed, so taps during either fade do
            // nothing.
            if (cg.alpha == 1)
            {
                Common.PlaySEDecidedIf();
                StartCoroutine(Common.LerpWithTimeCoroutine(cg.alpha, 0f, 1f, t => {
                    Common.SetAlpha(cg, t);
                }, () => {
                    // Deactivated rather than destroyed, so the next wallpaper tap can fade it in
                    // again from alpha 0.
                    layoutNotification.SetActive(false);
                }));
            }
        }

        /// <summary>
        /// Starts the fade-in and ends at once, so the caller does not wait for the notice to
        /// appear.
        /// </summary>
        IEnumerator Notification()
        {
            layoutNotification.SetActive(true);
            var cg = layoutNotification.GetComponent<CanvasGroup>();
            StartCoroutine(Common.LerpWithTimeCoroutine(0f, 1f, 1f, t => {
                Common.SetAlpha(cg, t);
            }));
            yield break;
        }
    }

}  // namespace scene.extra
