/*
 * Switches the active message frame, meaning the text object and its overlay, between prepared
 * pairs held by param.presentation, after first hiding any overlaid message. Process awaits
 * HideMessageOverlay, and ProcessAtLoad calls its load version. Both then run the same swap in
 * Proc.
 */
using ScriptEngine.Structures;
namespace ScriptEngine.Command
{
    using System.Collections;
    using UnityEngine;

    // CHMSGF命令
    // var0: メッセージフレームの種類
    public sealed class ChangeMessageFrame : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            // The integer is cast to TextOverlayType without a range check, so an undefined value
            // reaches Proc's switch unmatched.
            var type = int.Parse(args[0]);

            // まず、オーバーレイ中のメッセージを消す
            yield return StartCoroutine((new HideMessageOverlay()).Process(null, param, result));

            // その後、メッセージフレーム切替え
            Proc(param, (Parameter.TextOverlayType)type);
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            var type = int.Parse(args[0]);

            // まず、オーバーレイ中のメッセージを消す
            (new HideMessageOverlay()).ProcessAtLoad(null, param, result);

            // その後、メッセージフレーム切替え
            Proc(param, (Parameter.TextOverlayType)type);
        }

        /// <summary>
        /// The old pair is deactivated before the references are replaced, because once the fields
        /// are overwritten it can no longer be reached. With an unmatched type, the same pair is
        /// simply reactivated.
        /// </summary>
        private void Proc(CommandParameter param, Parameter.TextOverlayType type)
        {
            // もともとのメッセージを無効化
            param.presentation.message.SetActive(false);
            param.presentation.messageOverlay.SetActive(false);

            // メッセージオブジェクトを変更する
            switch (type)
            {
                case Parameter.TextOverlayType.FrameWithImage:          // フレーム＋画像
                    param.presentation.message        = param.presentation.messageOnFrameWithImage;
                    param.presentation.messageOverlay = param.presentation.messageOverlayFrameWithImage;
                    break;

                case Parameter.TextOverlayType.FrameWithName:           // フレーム＋名前
                    param.presentation.message        = param.presentation.messageOnFrameWithName;
                    param.presentation.messageOverlay = param.presentation.messageOverlayFrameWithName;
                    break;

                case Parameter.TextOverlayType.Background:              // 下部背景
                    param.presentation.message        = param.presentation.messageOnBackground;
                    param.presentation.messageOverlay = param.presentation.messageOverlayBackground;
                    break;
            }

            // メッセージを再表示する
            param.presentation.message.SetActive(true);
            param.presentation.messageOverlay.SetActive(true);
        }
    }
}
