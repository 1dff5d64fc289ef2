/*
 * Bundles state that scenario commands share beyond their script arguments: click, auto, skip and
 * backlog flags, IF choice results, reserved BGM, shown and hidden characters and images, script
 * variables and the backlog. All fields are public and mutable, so commands communicate by reading
 * and writing one shared instance. BacklogInfo keeps the log lines, the page counters and the
 * callback run when the backlog closes.
 */
using UnityEngine;
using System.Collections.Generic;
using Utility;
using System;


namespace ScriptEngine.Structures {
    // コマンドに渡す情報、コマンド引数に関係ない情報をまとめる
    public class CommandParameter {

        // 現在、チャプター表示中であるか
        public bool isShowMessageOverlay = false;
        // 現在、メッセージボックスがクリックされたか
        public bool isClick = false;
        // 現在、バックログ表示中であるか
        public bool isShowBacklog = false;
        // 現在、Autoを選択中であるか
        public bool isAutoText = false;
        // 現在、Skipを選択中であるか
        public bool isSkipText = false;
        // IFで、何番が選択されたか
        public int selectedIdIfButton = 0;
        public string url;
        // 表示するIF番号
        public int currentIfNo;
        // 予約しておいたBGMの Id, IsLoop, FadeIn
        public Utility.Tuple<int, bool, bool> reservedBGMInfo;
        // 予約しておいた背景のId
        public int reservedBgId = -1;

        /// <summary>
        /// Both maps are keyed by int, so each key holds at most one shown and one hidden entry at
        /// a time.
        /// </summary>
        public Dictionary<int, CharaInfo> charaInfoMapShow = new Dictionary<int, CharaInfo>();
        public Dictionary<int, CharaInfo> charaInfoMapHide = new Dictionary<int, CharaInfo>();
        public List<ImageInfo> imageInfoShow = new List<ImageInfo>();
        public List<ImageInfo> imageInfoHide = new List<ImageInfo>();

        public Dictionary<string, string> variableMap = new Dictionary<string, string>();
        public List<int> resultIf = new List<int>();

        // ウェイトコマンドの割り込み設定
        //   割り込み可能であればtrue
        public bool isInterruptCommand = true;

        // バックログ情報管理
        public BacklogInfo backlogInfo = new BacklogInfo();

        public Presentation presentation;
    }

    // バックログの情報クラス
    public class BacklogInfo {
        // ログの中身
        public List<string> log = new List<string>();
        // ページ数
        public int pageTotal;
        // 現在のページNo.
        public int currentPage; // コマンド外で勝手にインクリメント,デクリメントする
        // バックログ機能を利用できるかどうか
        public bool possible;

        // 表示が終わったときに呼ばれるコールバック
        public Action callbackAtClose;
    }
}
