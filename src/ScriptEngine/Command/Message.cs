/*
 * Reveals one line of dialogue character by character in the message Text, then waits for a click,
 * auto-advance or skip before it marks the line as read and saves. Process shows the overlay if it
 * is hidden, handles voice playback and builds the text through MessageParse. MessageParse turns
 * rich-text tags into paired open and close tags, a ruby tag into a separate annotation object,
 * and the escape \n into a newline. IsSkip uses the skip mode and the read flag to decide whether
 * the line finishes at once. ProcessAtLoad rebuilds the same text instantly and appends the raw
 * line to the backlog.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ScriptEngine.Command
{
    /// <summary>
    /// セリフを表示するコマンドです
    /// </summary>
    public sealed class Message : BaseMessage, ICommand
    {
        /// <summary>
        /// バックログ表示時のフェードインタイム
        /// </summary>
        const float kMessageBacklogFadeInTime = 0.1f;
        /// <summary>
        /// バックログ表示時のメッセージオーバーレイのAlpha値
        /// </summary>
        const float kMessageOverlayAlphaBacklog = 0.9f;

        /// <summary>
        /// The Text that receives the current line. MessageParse reads it to place ruby objects, so
        /// it must be assigned before any parsing.
        /// </summary>
        private Text messageText;
        /// <summary>
        /// The backlog Text, assigned only during load replay and only when a backlog object
        /// exists.
        /// </summary>
        private Text messageBacklog;

        /// <summary>
        /// processを実行します
        /// </summary>
        public IEnumerator Process(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            if (param.presentation.message == null)
            {
                yield break;
            }

            param.backlogInfo.possible = true;

            //テキスト取得
            string row_message = args[0];

            //ボイスID取得
            int voice_id = int.Parse(args[1]);

            //テキストID取得
            int text_id = int.Parse(args[2]);

            //テキスト文字列解析用の文字列に変換
            char[] message = row_message.ToCharArray();


            //GameObjectからComponentのText型を取得
            messageText = param.presentation.message.GetComponent<Text>();

            // The overlay must be visible before any text appears; it is faded in here only when
            // an earlier command hid it.
            if (!param.isShowMessageOverlay)
            {
                yield return StartCoroutine(new ShowMessageOverlay().Process(null, param, result));
            }

            // The previous voice is stopped whether or not this line has one. A voice_id of 0
            // means no voice, and skipping plays none.
            Utility.Singleton<SoundPlayer>.Instance().StopVoice(0.5f);
            if (!param.isSkipText)
            {
                if (voice_id != 0)
                {
                    Utility.Singleton<SoundPlayer>.Instance().PlayVoice(voice_id);
                }
            }

            //前の行がある場合は改行
            if (!string.IsNullOrEmpty(messageText.text))
            {
                messageText.text += "\n";
            }

            // Snapshot of the earlier lines. Every redraw below is existing_message plus the part
            // of this line revealed so far, so the earlier text is never parsed again.
            string existing_message = messageText.text;

            string end_tag = string.Empty;
            string text = string.Empty;

            // The read state picks the text speed here and also feeds IsSkip for read-only
            // skipping.
            bool is_already_read = Accessor.SystemData.CheckFlagAlreadyRead(Utility.Singleton<StaticData>.Instance().currentScenarioID, text_id);

            float textspeed = is_already_read ? Accessor.SystemData.GetTextSpeedAlready() : Accessor.SystemData.GetTextSpeed();

            // MessageParse also advances char_no when it takes in a whole tag or an escape, so one
            // pass of this loop can cover several source characters.
            for (int char_no = 0; char_no < message.Length; char_no++)
            {
                if (param.isInterruptCommand)
                {
                    yield return StartCoroutine(Utility.CoroutineUtil.WaitForCondition(() => param.isInterruptCommand));
                }

                // Opening the backlog pauses the reveal until ShowMessageBacklog returns.
                if (param.isShowBacklog)
                {
                    Debug.Log("showmessagejistory");
                    yield return StartCoroutine(this.ShowMessageBacklog(param));
                }

                //クリックされたら一度にすべて描画する
                if (param.isClick || IsSkip(param, is_already_read))
                {
                    // Parses the rest of the line in one pass; end_tag is not appended here
                    // because the line's own closing tags are parsed along with the rest. The
                    // click that triggered this is used up, and auto mode is switched off.
                    while (char_no < message.Length)
                    {
                        text += MessageParse(message, ref end_tag, ref char_no);

                        char_no++;

                        messageText.text = existing_message + text;
                    }
                    param.isClick = false;
                    param.isAutoText = false;
                    break;
                }

                //1文字描画
                text += MessageParse(message, ref end_tag, ref char_no);
                // end_tag keeps partly revealed tagged text well formed. Example: for "<b>AB</b>",
                // after 'A' the Text shows "<b>A</b>" even though "</b>" has not been parsed yet.
                messageText.text = existing_message + text + end_tag;
                // Waits textspeed seconds per step; a whole tag or escape costs the same single
                // wait as one character.
                yield return new WaitForSeconds(textspeed);
            }

            Coroutine auto_read_switch = null;

            // Once the line is complete, checks each frame for a click. Skip ends the wait early,
            // and auto mode, after the voice has stopped, starts a one-shot timer that sets
            // param.isClick after GetAutoInterval seconds.
            while (!param.isClick)
            {
                if (param.isShowBacklog)
                {
                    Debug.Log("showmessagejistory");
                    yield return StartCoroutine(this.ShowMessageBacklog(param));
                }
                else
                {
                    if (IsSkip(param, is_already_read))
                    {
                        break;
                    }

                    if (param.isAutoText)
                    {
                        if (!Utility.Singleton<SoundPlayer>.Instance().IsPlayingVoice())
                        {
                            // The timer is started at most once per line, so the interval counts
                            // from when the voice ended rather than restarting every frame.
                            if (auto_read_switch == null)
                            {
                                auto_read_switch = StartCoroutine(Utility.CoroutineUtil.WaitForSecondsThenProcess(Accessor.SystemData.GetAutoInterval(), () =>
                                    {
                                        param.isClick = true;
                                    }));
                            }
                        }
                    }
                }
                yield return null;
            }

            if (auto_read_switch != null)
            {
                // Stops a timer that is still pending so it cannot set param.isClick during a
                // later command.
                GameObject.FindWithTag("ScriptEngine").GetComponent<Engine>().StopCoroutine(auto_read_switch);
            }

            // The line is marked read only after the player has moved past it, and the flag is
            // saved at once.
            Accessor.SystemData.SetFlagAlreadyRead(Utility.Singleton<StaticData>.Instance().currentScenarioID, text_id);
            Accessor.SystemData.Save();
        }

        /// <summary>
        /// processを実行します(ロード用)
        /// </summary>
        public void ProcessAtLoad(string[] args, ScriptEngine.Structures.CommandParameter param, ScriptEngine.Structures.CommandResult result)
        {
            if (param.presentation.message == null)
            {
                return;
            }

            string row_message = args[0];

            //GameObjectからComponentのText型を取得
            messageText = param.presentation.message.GetComponent<Text>();

            // Load replay uses the overlay's load path, so no fade runs.
            ShowMessageOverlay showoverlay = new ShowMessageOverlay();
            showoverlay.ProcessAtLoad(null, param, result);

            //前の行がある場合は改行
            if (!string.IsNullOrEmpty(messageText.text))
            {
                messageText.text += "\n";
            }

            char[] message = row_message.ToCharArray();
            //テキスト順次描画
            string endTag = string.Empty;
            // Builds the whole line at once, with no voice, delays or read flag, but ruby tags
            // still create their annotation objects.
            for (int i = 0; i < row_message.Length; i++)
            {
                //1文字描画
                messageText.text += MessageParse(message, ref endTag, ref i);
            }

            if (param.presentation.messageBacklog != null)
            {
                messageBacklog = param.presentation.messageBacklog.GetComponent<Text>();
                //前の行がある場合は改行
                if (!string.IsNullOrEmpty(messageBacklog.text))
                {
                    messageBacklog.text += "\n";
                }
                // The backlog receives the raw line, with tags and escapes included, not the
                // parsed text.
                messageBacklog.text += row_message;
            }
        }

        /// <summary>
        /// 既読スキップが有効か
        /// </summary>
        /// <param name="param">コマンドパラメータ</param>
        /// <param name="isAlreadyRead">すでに読んだセリフか</param>
        /// <returns>既読スキップが有効ならtrue</returns>
        private bool IsSkip(ScriptEngine.Structures.CommandParameter param, bool isAlreadyRead)
        {
            if (param.isSkipText)
            {
                Accessor.SystemData.SkipMode skip_type = Accessor.SystemData.GetSkipMode();
                // ReadAndUnread skips any line, OnlyReaded skips only lines already read, and any
                // other mode never skips.
                if (skip_type == Accessor.SystemData.SkipMode.ReadAndUnread
                    || (skip_type == Accessor.SystemData.SkipMode.OnlyReaded && isAlreadyRead))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// テキスト解析
        /// </summary>
        /// <param name="message">分解した文章</param>
        /// <param name="endTag">閉じタグ</param>
        /// <param name="count">文字数カウンタ</param>
        /// <returns>strring型の文字</returns>
        private string MessageParse(char[] message, ref string endTag, ref int count)
        {
            // On entry, count points at the current character; on return it points at the last
            // character consumed, and the caller's loop then steps past it.
            char read = message[count];
            //タグを抽出
            if (read == '<')
            {
                int start = count;
                //タグをすべて抽出
                string tag = string.Empty;
                //タグの中かどうかのフラグ
                bool in_tag = false;
                //countのインクリメント
                read = message[++count];
                // Collects the tag text up to '>' and copies the characters before any '=' into
                // endTag. Example: "<color=red>" gives tag "color=red" and endTag "color", which
                // is later wrapped as "</color>".
                while (read != '>')
                {
                    tag += read;
                    //タグの中にあるか＝で識別
                    if (read == '=')
                    {
                        in_tag = true;
                    }
                    //aなどの、rubyタグが来た場合は終了タグに加えない
                    if (!in_tag)
                    {
                        endTag += read.ToString();
                    }
                    read = message[++count];
                }
                // A ruby tag draws nothing in the main text. Its text after '=' is shown in a
                // separate object at half the font size, placed from the current line count and
                // the length of the last line, and endTag is cleared.
                if (tag.Contains("ruby"))
                {
                    //タグに含まれているルビをリソースからロード
                    endTag = string.Empty;
                    string ruby = tag.Split('=')[1];
                    Object ruby_prefab = Resources.Load("prefab/Ruby");
                    GameObject ruby_object = (GameObject)Instantiate(ruby_prefab, Vector3.zero, Quaternion.identity);
                    ruby_object.transform.SetParent(messageText.transform);
                    ruby_object.transform.localScale = Vector3.one;
                    string[] line_message = messageText.text.Split('\n');
                    string last_message = line_message[line_message.Count() - 1];
                    ruby_object.GetComponent<Ruby>().currentLine = line_message.Count();
                    Text ruby_options = ruby_object.GetComponent<Text>();
                    ruby_options.text = ruby;
                    ruby_options.fontSize = messageText.fontSize / 2;
                    int nowmesslen = last_message.Count() % messageText.fontSize;
                    float multi = Screen.fullScreen ? 0.77f * line_message.Count() : 0f;
                    ruby_options.rectTransform.sizeDelta = new Vector2(0f, 0f);
                    ruby_options.rectTransform.anchoredPosition = new Vector2((7 + messageText.fontSize * nowmesslen), (multi + 14 + (-(messageText.lineSpacing * (messageText.fontSize + 4.4f)) * (line_message.Count() - 1))));
                    return string.Empty;
                }
                else if (tag.StartsWith("/"))
                {
                    // A closing tag ends the pending close, so nothing extra is appended after it.
                    endTag = string.Empty;
                }
                else
                {
                    endTag = "</" + endTag + ">";
                }
                // Returns the full source tag, brackets included, so the Text component renders it
                // as rich text.
                return new string(message.Skip(start).Take(count + 1 - start).ToArray());
            }
            else if (read == '\\')
            {
                // Only "\n" is translated; count moves past the character after the backslash in
                // every case.
                char next = message[++count];
                switch (next)
                {
                    case 'n':
                        return "\n";

                    default:
                        break;
                }
            }
            return read.ToString();
        }
    }
}
