/*
 * Shows up to four choices and stores the picked number in the variable named by args[4]; the
 * buttons are switched on by the script variables enableif1 to enableif4. An option counts as
 * enabled only when its variable exists and equals "1". When no option is enabled, both paths
 * store "0", show no choice and leave param.currentIfNo unchanged. Otherwise the load path copies
 * the recorded answer and advances that index.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ScriptEngine.Command
{
    /// <summary>
    /// 4つの選択肢を表示し、選んだ肢の番号を変数に代入するコマンドです
    /// </summary>
    public sealed class If4WithVar : BaseIf, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            // Without a four-choice panel the command does nothing and leaves the target variable
            // untouched.
            if (param.presentation.if4 == null)
            {
                yield break;
            }

            string if1text = args[0];
            string if2text = args[1];
            string if3text = args[2];
            string if4text = args[3];

            string var_name = args[4];

            bool enableif1 = param.variableMap.ContainsKey("enableif1") ? param.variableMap["enableif1"] == "1" : false;
            bool enableif2 = param.variableMap.ContainsKey("enableif2") ? param.variableMap["enableif2"] == "1" : false;
            bool enableif3 = param.variableMap.ContainsKey("enableif3") ? param.variableMap["enableif3"] == "1" : false;
            bool enableif4 = param.variableMap.ContainsKey("enableif4") ? param.variableMap["enableif4"] == "1" : false;

            // With all four options disabled there is nothing to pick, so the player is never
            // asked, the result is "0" and the overlay stays as it is.
            if (!enableif1 && !enableif2 && !enableif3 && !enableif4)
            {
                param.variableMap[var_name] = "0";
                yield break;
            }

            yield return StartCoroutine(new HideMessageOverlay().Process(null, param, result));

            // Passing true also finds inactive buttons; the first four found, in hierarchy order,
            // are mapped to options 1 to 4.
            Button[] buttons = param.presentation.if4.GetComponentsInChildren<Button>(true);
            buttons[0].interactable = enableif1;
            buttons[1].interactable = enableif2;
            buttons[2].interactable = enableif3;
            buttons[3].interactable = enableif4;

            yield return StartCoroutine(If(new string[] { if1text, if2text, if3text, if4text }, param.presentation.if4, param));

            param.variableMap[var_name] = param.selectedIdIfButton.ToString();

            yield break;
        }

        /// <summary>
        /// processを実行します(ロード用)
        /// </summary>
        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            if (param.presentation.if4 == null)
            {
                return;
            }

            bool enableif1 = param.variableMap.ContainsKey("enableif1") ? param.variableMap["enableif1"] == "1" : false;
            bool enableif2 = param.variableMap.ContainsKey("enableif2") ? param.variableMap["enableif2"] == "1" : false;
            bool enableif3 = param.variableMap.ContainsKey("enableif3") ? param.variableMap["enableif3"] == "1" : false;
            bool enableif4 = param.variableMap.ContainsKey("enableif4") ? param.variableMap["enableif4"] == "1" : false;

            // Mirrors the live path: when no option was enabled, no recorded answer is read and
            // the index is not advanced.
            if (!enableif1 && !enableif2 && !enableif3 && !enableif4)
            {
                param.variableMap[args[4]] = "0";
                return;
            }

            string var_name = args[4];

            param.variableMap[var_name] = param.resultIf[param.currentIfNo].ToString();
            param.currentIfNo++;
        }
    }
}
