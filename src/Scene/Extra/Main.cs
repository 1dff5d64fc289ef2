/*
 * Controls the Extra scene's root screen: it starts the music, returns to the title scene,
 * dismisses the one-off announcement overlay and opens an external page.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility;


namespace Scene.Extra
{
    public class Main : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public Button previousButton;
        public GameObject layoutAnnouncement;      


        void Start()
        {
            // Starts the scene music through the SoundPlayer singleton; SoundMode.ToPrevious makes
            // the same PlayBGM(6, 0.5f, true) call to restore it after the sound test.
            Utility.Singleton<SoundPlayer>.Instance().PlayBGM(6, 0.5f, true);
        }

        public void Enable(bool enable)
        {
            canvasGroup.interactable = enable;
            canvasGroup.blocksRaycasts = enable;
        }


        public void ToTitle()
        {
            // Input is locked first, so a second tap during the transition can't call ChangeScene
            // again.
            Enable(false);
            Common.PlaySysSEDecided();
            // Requires an object tagged "SceneManager" that carries a Switcher; FindWithTag
            // returns null if there is none, and this line would then throw.
            var switcher = GameObject
                .FindWithTag("SceneManager")
                .GetComponent<Switcher>();

            switcher.ChangeScene("Title", 1, 1);
        }

        public void OnPointerDownDisplay()
        {
            var cg = layoutAnnouncement.GetComponent<CanvasGroup>();
            // Acts only while the announcement is fully opaque; during the fade the alpha is below
            // 1, so repeated taps are ignored.
            if (cg.alpha == 1)
            {
                Common.PlaySEDecidedIf();
                StartCoroutine(Common.LerpWithTimeCoroutine(cg.alpha, 0f, 1f, t => {
                    Common.SetAlpha(cg, t);
                }, () => {
                        // The announcement is destroyed rather than hidden, so it cannot be shown
                        // again in this scene.
                        Destroy(layoutAnnouncement);
                }));
            }
        }

       public void ToHomePage()
        {
            Common.PlaySysSEDecided();
            // Application.OpenURL hands the link to the system's default handler.
            Application.OpenURL("http://www.studio.example");
        }
    }
}  // namespace scene.extra
