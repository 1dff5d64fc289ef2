/*
 * Shows a line as animated per-character effect objects after first running it through the normal
 * message flow. When skipping, the message is cleared instead; otherwise Message runs with voice
 * id "0" and args[2] as the text id, and waits for its own click or auto-advance. The plain text
 * is then emptied, and each character becomes a TextEffect prefab placed in a row and triggered
 * with the animation chosen by args[1]. Finally the command waits according to the skip, auto or
 * click state and appends the raw line to the backlog.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ScriptEngine.Command
{
    /// <summary>
    /// テキストエフェクトを行うメッセージを表示するコマンドです
    /// </summary>
    public sealed class MessageWithEffect : BaseMessage, ICommand
    {
        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            if (param.isSkipText)
            {
                yield return StartCoroutine(new ClearMessage().Process(null, param, result));
            }
            else
            {
                yield return StartCoroutine(new Message().Process(new string[] { args[0], "0", args[2] }, param, result));
            }
            // Clears the click that ended Message so that it does not also end the wait below.
            param.isClick = false;

            GameObject ui_message = GameObject.FindWithTag("UI_Message");

            if (!param.isShowMessageOverlay)
            {
                yield return StartCoroutine(new ShowMessageOverlay().Process(null, param, result));
            }

            // Removes the text Message drew, so only the effect characters stay visible.
            ui_message.GetComponent<Text>().text = string.Empty;

            //テキスト取得
            char[] message = args[0].ToArray();

            //エフェクトID取得
            int effect_id = int.Parse(args[1]);

            // i starts at 1, so step i shows character i-1 and places it i-1 positions from the
            // left.
            for (int i = 1; i <= message.Length; i++)
            {
                if (param.isShowBacklog)
                {
                    yield return StartCoroutine(this.ShowMessageBacklog(param));
                }

                //テキストエフェクト用Prefabを作成
                Object effect_prefab = Resources.Load("prefab/TextEffect");
                GameObject effect_object = (GameObject)Instantiate(effect_prefab, Vector3.zero, Quaternion.identity);

                //メッセージをいれる外枠のGameObjectを親オブジェクトに指定
                effect_object.transform.SetParent(ui_message.transform);

                //UIの座標
                Text effect_text = effect_object.GetComponent<Text>();

                // Each character is offset by 1.5 times the prefab's rect width; for example, the
                // third character (i = 3) sits at x = 2 × 1.5 = 3 widths, 35 units below the
                // anchor.
                RectTransform effect_transform = effect_text.rectTransform;

                //アニメーションを受け取る
                Animator anim = effect_object.GetComponent<Animator>();

                //配置を座標から変更
                effect_transform.anchoredPosition = new Vector2((i - 1) * effect_transform.rect.width * 1.50f, -35f);

                //読んだ文字から取得
                effect_text.text = message[i - 1].ToString();

                //エフェクトIDに応じたトリガーを設定
                anim.SetTrigger(Parameter.GetTextEffectById(effect_id));

                // Every character waits the configured default text speed, whatever the read
                // state.
                yield return new WaitForSeconds(Utility.Singleton<ConfigAccessor>.Instance().Get().defaultTextSpeed);
            }
            // Skipping moves on at once and auto mode waits the configured auto interval.
            // Otherwise the loop waits for a click but leaves early if skip or auto is switched
            // on.
            if (param.isSkipText)
            {
            }

            else if (param.isAutoText)
            {
                yield return new WaitForSeconds(Utility.Singleton<ConfigAccessor>.Instance().Get().autoTextInterval);
            }

            else
            {
                while (!param.isClick)
                {
                    if (param.isShowBacklog)
                    {
                        yield return StartCoroutine(this.ShowMessageBacklog(param));
                    }

                    if (param.isSkipText || param.isAutoText)
                    {
                        break;
                    }
                    yield return null;
                }
            }

            // The line is added to the backlog, on a new row if the backlog already has text, only
            // after the wait ends.
            Text backlog_text = GameObject.FindWithTag("UI_MessageBacklog").GetComponent<Text>();
            if (!string.IsNullOrEmpty(backlog_text.text))
            {
                backlog_text.text += "\n";
            }
            backlog_text.text += new string(message);

            yield break;
        }

        /// <summary>
        /// processを実行します(ロード用)
        /// </summary>
        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            Text backlog_text = GameObject.FindWithTag("UI_MessageBacklog").GetComponent<Text>();

            // Load replay only sets the flag and writes the backlog; no text or effect objects are
            // rebuilt.
            param.isShowMessageOverlay = true;

            string row_message = args[0];
            //前の行がある場合は改行
            if (!string.IsNullOrEmpty(backlog_text.text))
            {
                backlog_text.text += "\n";
            }
            backlog_text.text += row_message;
        }
    }
}
