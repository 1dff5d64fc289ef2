/*
 * Serves as the Extra menu hub. It unlocks the extra scenario buttons from clear flags, opens the
 * CG and sound pages by activating their layouts and playing "Enter", and starts the extra
 * scenarios by storing a name and switching scenes. Its own CanvasGroup is switched off for every
 * action; the opened pages turn it back on from their leave callbacks.
 */
using UnityEngine;


namespace Scene.Extra
{
    public class Top : MonoBehaviour
    {
        public GameObject layoutCGMode;
        public GameObject layoutSoundMode;


        void Awake()
        {
            // Extra2 is checked only inside this branch, so it needs all three clear flags; with
            // EXTRA1 cleared but AI2 not, both buttons stay locked.
            if (Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CLEAR_AI1_ROOT) &&
                    Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CLEAR_AI2_ROOT)) {
                //ai1_scenario_rootとai2_scenario_rootをクリア済みの場合、Extra1がアンロックされる
                Transform extra1 = transform.Find("Extra1");
                CanvasGroup cg1 = extra1.GetComponent<CanvasGroup>();
                cg1.interactable = true;
                cg1.blocksRaycasts = true;
                if (Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CLEAR_EXTRA1_ROOT))
                {
                    //extra1_scenario_rootもクリア済みの場合、Extra2もアンロックされる
                    Transform extra2 = transform.Find("Extra2");
                    CanvasGroup cg2 = extra2.GetComponent<CanvasGroup>();
                    cg2.interactable = true;
                    cg2.blocksRaycasts = true;
                }
            }
        }

        public void Enable(bool enable)
        {
            var cg = GetComponent<CanvasGroup>();
            cg.interactable = enable;
            cg.blocksRaycasts = enable;
        }

        public void ToCGMode()
        {
            // The music keeps playing into the CG pages; only the sound page and the scenarios
            // stop it.
            Common.PlaySysSEDecided();
            Enable(false);
            layoutCGMode.SetActive(true);
            var animator = layoutCGMode.GetComponent<Animator>();
            animator.Play("Enter");
        }

        public void ToSoundMode()
        {
            Common.PlaySysSEDecided();
            Enable(false);
            // The menu music fades out so the sound test starts silent; SoundMode.ToPrevious
            // restarts it.
            Utility.Singleton<SoundPlayer>.Instance().StopBGM(0.5f);
            layoutSoundMode.SetActive(true);
            var animator = layoutSoundMode.GetComponent<Animator>();
            animator.Play("Enter");
        }

        public void ToExtraScenario1()
        {
            Common.PlaySysSEDecided();
            Enable(false);
            Utility.Singleton<SoundPlayer>.Instance().StopBGM(0.5f);
            // The scenario name is stored in the shared StaticData singleton before the switch to
            // "Scenario".
            Utility.Singleton<StaticData>.Instance().scenarioSpecify = "ex_scenario01";

            // Needs an object tagged "SceneManager" with a Switcher; input stays off from here on.
            var switcher = GameObject
                .FindWithTag("SceneManager")
                .GetComponent<Switcher>();

            switcher.ChangeScene("Scenario", 1, 1);
        }

        public void ToExtraScenario2()
        {
            Common.PlaySysSEDecided();
            Enable(false);
            Utility.Singleton<SoundPlayer>.Instance().StopBGM(0.5f);
            // Same sequence as ToExtraScenario1, with the second scenario's name.
            Utility.Singleton<StaticData>.Instance().scenarioSpecify = "ex_scenario02";

            var switcher = GameObject
                .FindWithTag("SceneManager")
                .GetComponent<Switcher>();

            switcher.ChangeScene("Scenario", 1, 1);
        }
    }
}  // namespace scene.extra
