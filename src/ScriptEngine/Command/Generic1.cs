/*
 * Runs one of several one-off script actions picked by the integer in args[0]. Cases 0 and 1 bring
 * one group of shown characters forward and set the voice pan, and case 2 resets the pan. Case 3
 * hides the Save and Load system buttons and tints the others. Cases 10 to 33 set persistent
 * system flags and save at once, with cases 10 to 12 first calling ExtraOpenFirstTimeProcess so it
 * reads the flags before this clear. Unlisted ids do nothing, and ProcessAtLoad ignores all of
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using ScriptEngine.Structures;
using UnityEngine;
using Utility;

namespace ScriptEngine.Command
{
    public sealed class Generic1 : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            int gen_id = int.Parse(args[0]);
            switch( gen_id ){
                case 0:
                    foreach( var charaInfoShow in param.charaInfoMapShow ){
                        // Characters for which IsOriginalAI is true move to sibling index 2 and
                        // become fully opaque, and the rest are dimmed to 0.6 alpha. The pan is
                        // set to -1 once for each matching character, so it ends at -1 if any
                        // match and is left unchanged if none do.
                        if( IsOriginalAI(charaInfoShow.Key) ){
                            charaInfoShow.Value.instance.transform.SetSiblingIndex(2);
                            Common.SetAlpha(charaInfoShow.Value.instance.GetComponent<CanvasGroup>(), 1f);
                            Utility.Singleton<SoundPlayer>.Instance().SetPanVoice(-1);
                        }else{
                            Common.SetAlpha(charaInfoShow.Value.instance.GetComponent<CanvasGroup>(), 0.6f);
                        }
                    }
                    break;
                case 1:
                    foreach( var charaInfoShow in param.charaInfoMapShow ){
                        // Mirror of case 0: ids of 8 or more are raised and made opaque, ids below
                        // 8 are dimmed, and the pan goes to 1 when any id matches.
                        if( !IsOriginalAI(charaInfoShow.Key) ){
                            charaInfoShow.Value.instance.transform.SetSiblingIndex(2);
                            Common.SetAlpha(charaInfoShow.Value.instance.GetComponent<CanvasGroup>(), 1f);
                            Utility.Singleton<SoundPlayer>.Instance().SetPanVoice(1);
                        }else{
                            Common.SetAlpha(charaInfoShow.Value.instance.GetComponent<CanvasGroup>(), 0.6f);
                        }
                    }
                    break;
                case 2:
                    // Sets the voice pan back to 0 without changing character order or alpha.
                    Utility.Singleton<SoundPlayer>.Instance().SetPanVoice(0);
                    break;
                case 3:
                    {
                        // The tagged object and each named child are used without null checks, so
                        // all of them must exist in the scene. The five remaining buttons all get
                        // the same colour, RGB 190/255, 212/255, 1.
                        var sysButton = GameObject.FindWithTag("UI_SystemButton");
                        sysButton.transform.Find("Save").gameObject.SetActive(false);
                        sysButton.transform.Find("Load").gameObject.SetActive(false);
                        sysButton.transform.Find("Skip").GetComponent<UnityEngine.UI.Image>().color = new Color(190f / 255, 212f / 255, 1f);
                        sysButton.transform.Find("Auto").GetComponent<UnityEngine.UI.Image>().color = new Color(190f / 255, 212f / 255, 1f);
                        sysButton.transform.Find("Config").GetComponent<UnityEngine.UI.Image>().color = new Color(190f / 255, 212f / 255, 1f);
                        sysButton.transform.Find("Backlog").GetComponent<UnityEngine.UI.Image>().color = new Color(190f / 255, 212f / 255, 1f);
                        sysButton.transform.Find("HideOverlay").GetComponent<UnityEngine.UI.Image>().color = new Color(190f / 255, 212f / 255, 1f);
                    }
                    break;
                case 10:
                    // lastClearRoot becomes 0 here and 1 in case 11; cases 12 and 13 leave it
                    // unchanged.
                    Utility.Singleton<StaticData>.Instance().lastClearRoot = 0;
                    // Called before SetFlag, so its checks still see CLEAR_AI1_ROOT unset on the
                    // first clear; after the flag is set, it can no longer mark the first-time
                    // openings.
                    ExtraOpenFirstTimeProcess(1);
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CLEAR_AI1_ROOT);
                    // Every flag case calls Save right after SetFlag, which means one save per
                    // command.
                    Accessor.SystemData.Save();
                    break;
                case 11:
                    Utility.Singleton<StaticData>.Instance().lastClearRoot = 1;
                    ExtraOpenFirstTimeProcess(2);
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CLEAR_AI2_ROOT);
                    Accessor.SystemData.Save();
                    break;
                case 12:
                    ExtraOpenFirstTimeProcess(3);
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CLEAR_EXTRA1_ROOT);
                    Accessor.SystemData.Save();
                    break;
                case 13:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CLEAR_EXTRA2_ROOT);
                    Accessor.SystemData.Save();
                    break;
                case 21:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CG_OPEN_1);
                    Accessor.SystemData.Save();
                    break;
                case 22:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CG_OPEN_2);
                    Accessor.SystemData.Save();
                    break;
                case 23:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CG_OPEN_3);
                    Accessor.SystemData.Save();
                    break;
                case 24:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CG_OPEN_4);
                    Accessor.SystemData.Save();
                    break;
                case 25:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CG_OPEN_5);
                    Accessor.SystemData.Save();
                    break;
                case 26:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CG_OPEN_6);
                    Accessor.SystemData.Save();
                    break;
                case 27:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CG_OPEN_7);
                    Accessor.SystemData.Save();
                    break;
                case 28:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.CG_OPEN_8);
                    Accessor.SystemData.Save();
                    break;
                case 31:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.SOUND_OPEN_1);
                    Accessor.SystemData.Save();
                    break;
                case 32:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.SOUND_OPEN_2);
                    Accessor.SystemData.Save();
                    break;
                case 33:
                    Accessor.SystemData.SetFlag(Accessor.SystemData.SystemFlag.SOUND_OPEN_3);
                    Accessor.SystemData.Save();
                    break;
            }
            yield break;
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
        }

        /// <summary>
        /// Ids below 8, negative ids included, return true; 8 and above return false.
        /// </summary>
        bool IsOriginalAI(int chara_id)
        {
            return chara_id < 8;
        }

        /// <summary>
        /// Sets StaticData first-time flags from the clear flags as they stand before the caller
        /// sets its own, and only ever sets them to true. extraOpenFirstTime is set while neither
        /// AI root is cleared. For id 1, extraScenario1OpenFirstTime is set when AI2 is cleared and
        /// AI1 is not; id 2 is the mirror case. For id 3, extraScenario2OpenFirstTime is set when
        /// EXTRA1 is not yet cleared. Example: with AI2 already cleared and id 1, ai1 is false and
        /// ai2 is true, so only the scenario 1 flag is set.
        /// </summary>
        public void ExtraOpenFirstTimeProcess(int id)
        {
            var ai1 = Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CLEAR_AI1_ROOT);
            var ai2 = Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CLEAR_AI2_ROOT);
            var extra1 = Accessor.SystemData.CheckFlag(Accessor.SystemData.SystemFlag.CLEAR_EXTRA1_ROOT);

            if ( !ai1 && !ai2 )
                Utility.Singleton<StaticData>.Instance().extraOpenFirstTime = true;

            if ( id == 1 ){
                if ( !ai1 && ai2 )
                    Utility.Singleton<StaticData>.Instance().extraScenario1OpenFirstTime = true;
            }else if( id == 2 ){
                if ( !ai2 && ai1 )
                    Utility.Singleton<StaticData>.Instance().extraScenario1OpenFirstTime = true;
            }else if( id == 3 ){
                if ( !extra1 )
                    Utility.Singleton<StaticData>.Instance().extraScenario2OpenFirstTime = true;
            }
        }
    }
}
