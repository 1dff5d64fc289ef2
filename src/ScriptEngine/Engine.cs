/*
 * Drives one scenario at a time: it reads a binary scenario from Resources, builds a table of
 * command offsets, then reads each command's opcode byte and argument strings and hands them to
 * CommandManager as a coroutine, waiting for each to finish before reading the next. One
 * CommandResult is shared across the loop and carries jumps, a next scenario or a next scene back
 * from each command. Loading a save replays every command before the saved index through
 * CommandManager.ProcessAtLoad to rebuild state, and MainProcess then resumes at that index.
 * Parameter is a static gateway that turns ids from scripts into sprites, audio clips, names and
 * effect strings, using the parsed settings tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ScriptEngine.Structures;
using System;
using Utility;

namespace ScriptEngine {

    /// <summary>
    /// StartCoroutine runs MainProcess up to its first yield at once, so commandManager is already
    /// set when OnReadySceneAtFirst returns; the click, toggle and backlog forwarders below all
    /// assume that call has happened.
    /// </summary>
    public class Engine : MonoBehaviour {

        // シナリオ中に表示される要素
        public Presentation presentation;
        // 各コマンドのオフセット
        private int[] commandOffset;
        // 現在のカーソルがさしているコマンド番号
        private int currentCmdNo;
        // 現在処理しているコマンドの番号
        private int currentCmd;

        // コマンドの管理
        private CommandManager commandManager;
        // シナリオの名前
        private string scenarioName = string.Empty;

        /// <summary>
        /// Picks the message box and overlay pair from config.textOverlayType, whose int values
        /// follow the TextOverlayType order (0 frame with image, 1 frame with name, 2 background).
        /// For any other value both references keep whatever they already held, which is why the
        /// activation below checks for null.
        /// </summary>
        private void Awake() {
            Config config = Singleton<ConfigAccessor>.Instance().Get();
            switch (config.textOverlayType)
            {
                case (int)Parameter.TextOverlayType.FrameWithImage:
                    presentation.message = presentation.messageOnFrameWithImage;
                    presentation.messageOverlay = presentation.messageOverlayFrameWithImage;
                    break;
                case (int)Parameter.TextOverlayType.FrameWithName:
                    presentation.message = presentation.messageOnFrameWithName;
                    presentation.messageOverlay = presentation.messageOverlayFrameWithName;
                    break;
                case (int)Parameter.TextOverlayType.Background:
                    presentation.message = presentation.messageOnBackground;
                    presentation.messageOverlay = presentation.messageOverlayBackground;
                    break;
            }
            if (presentation.message != null)
            {
                presentation.message.SetActive(true);
            }
            if (presentation.messageOverlay != null)
            {
                presentation.messageOverlay.SetActive(true);
            }
        }
        // Sceneのロードや生成が終わったときに一番始めに呼ばれる
        public void OnReadySceneAtFirst(bool isLoad) {
            // SEとBGMの初期化
            Singleton<SoundPlayer>.Instance().Initialize();
            // シナリオを処理するコルーチンの開始
            StartCoroutine(MainProcess(isLoad));
        }

        /// <summary>
        /// Does nothing, so a scenario coroutine that is already running is left as it is.
        /// </summary>
        public void OnReadySceneNotFirst() {
            // 何もやらない
        }

        // シナリオを処理するメイン処理
        // つまりシナリオバイナリをロードする
        private IEnumerator MainProcess(bool isLoad) {

            // コマンドの管理クラスが無ければ生成する
            if (commandManager == null) {
                // コマンド管理クラスを生成
                commandManager = new CommandManager();
                // Created once per Engine; a later MainProcess run started by CommandProcessEnd
                // reuses the same manager, so its state carries across scenarios.
                commandManager.Init(presentation);
            }

            Config config = Singleton<ConfigAccessor>.Instance().Get();
            // Load must run after the manager exists because it calls commandManager.Init(data);
            // it also sets scenarioName and currentCmdNo, which the code below relies on.
            if (isLoad) {
                Load(Singleton<StaticData>.Instance().loadFileNo);
            }
            else {
                // A name in StaticData.scenarioSpecify wins once and is then cleared. Otherwise a
                // name already held, such as one set by CommandProcessEnd for a next script, is
                // kept, and only an empty name falls back to config.startScriptName.
                if (!string.IsNullOrEmpty(Singleton<StaticData>.Instance().scenarioSpecify)) {
                    scenarioName = Singleton<StaticData>.Instance().scenarioSpecify;
                    Singleton<StaticData>.Instance().scenarioSpecify = string.Empty;
                }
                else if (string.IsNullOrEmpty(scenarioName)) {
                    scenarioName = config.startScriptName;
                }
            }

            // Array.IndexOf gives -1 when the name is not in the シナリオID table.
            Singleton<StaticData>.Instance().currentScenarioID = Array.IndexOf<string>(Singleton<ParameterAccessor>.Instance().Get().scenarioID, scenarioName);

            // One CommandResult lives for the whole loop; commands write their jump, script and
            // scene requests into it.
            CommandResult result = new CommandResult();
            Debug.Log(scenarioName);

            TextAsset asset = Resources.Load("Scenario/" + scenarioName) as TextAsset;
            // BinaryReader.ReadString reads a 7-bit encoded byte length followed by that many
            // bytes, decoded here as UTF-16 little-endian, so each argument costs two bytes per
            // character plus its length prefix.
            using (BinaryReader scriptReader = new BinaryReader(new MemoryStream(asset.bytes), System.Text.Encoding.Unicode)) {

                //u_int16 総コマンド数
                int totalCmdNum = scriptReader.ReadInt16();
                //u_int32 COMMANDCOUNT分の各コマンドのオフセット
                commandOffset = new int[totalCmdNum];
                for (int i = 0; i < totalCmdNum; i++) {
                    commandOffset[i] = scriptReader.ReadInt32();
                }

                // 開始位置を選ぶ
                if (isLoad) {
                    // Load has already set currentCmdNo to the saved index, so reading resumes at
                    // the command that was in progress when saving, and that command runs again in
                    // full.
                    scriptReader.BaseStream.Seek(commandOffset[currentCmdNo], SeekOrigin.Begin);
                }
                else if (Debug.isDebugBuild) {
                    // In debug builds config.startScriptId picks the first command and is then
                    // zeroed, so later runs that read this config begin at command 0.
                    currentCmdNo = config.startScriptId;
                    config.startScriptId = 0;
                    scriptReader.BaseStream.Seek(commandOffset[currentCmdNo], SeekOrigin.Begin);
                }
                else {
                    // No seek happens here: after the offset table the stream already sits at the
                    // next byte, so this path relies on command 0 starting right after the table.
                    currentCmdNo = 0;
                }

                // メイン処理
                while (currentCmdNo < totalCmdNum || result.nextCommandNo != -1) {

                    // コマンド番号が遷移していたら移動する
                    if (result.nextCommandNo != -1) {
                        // A jump is applied at the top of the next pass, so it overrides the
                        // currentCmdNo++ done after the jumping command; the loop goes on while a
                        // jump is pending, even after the last command. Example: command 12 sets
                        // nextCommandNo to 40; the loop increments to 13, then seeks to offset[40]
                        // and sets currentCmdNo to 40. Resetting it to -1 keeps the jump from
                        // repeating.
                        scriptReader.BaseStream.Seek(commandOffset[result.nextCommandNo], SeekOrigin.Begin);
                        currentCmdNo = result.nextCommandNo;
                        result.nextCommandNo = -1;
                    }

                    // currentCmd is the opcode byte and also indexes config.commandArgsNum; for
                    // example, if commandArgsNum[49] is 2, a message command reads two strings
                    // before the next opcode.
                    currentCmd = scriptReader.ReadByte();
                    string[] args = new string[config.commandArgsNum[currentCmd]];
                    for (int i = 0; i < args.Length; i++) {
                        args[i] = scriptReader.ReadString();
                    }
                    
                    // Yielding on the nested coroutine holds this loop until the command finishes,
                    // so waits, clicks and choices inside a command block further progress.
                    yield return StartCoroutine(commandManager.Process(currentCmd, args, result, this));

                    // Breaking here skips the increment, so currentCmdNo still names the command
                    // that ended this run.
                    if (CommandProcessEnd(result)) {
                        break;
                    }

                    currentCmdNo++;

                }
            }

            // 次の画面があったら遷移させる
            if (!string.IsNullOrEmpty(result.nextScene)) {
                // Reached only when a command requested a scene: the Switcher on the object tagged
                // SceneManager changes scenes, and then this Engine's object is destroyed.
                GameObject.FindWithTag("SceneManager").GetComponent<Scene.Switcher>().ChangeScene(result.nextScene);
                result.nextScene = null;
                Destroy(this.gameObject);
            }

            Debug.Log("end script");
        }

        // このクラスの情報をアクセサに保存する
        public UserData GetUserData() {
            // Saves the index of the command in progress, not the next one; Load replays up to it
            // and MainProcess runs it again. CommandManager adds its own state to the same object.
            UserData data = new UserData();

            data.scenarioName = scenarioName;
            data.currentCmdNo = currentCmdNo;
            commandManager.FillUserData(data);

            return data;
        }

        // ファイルNo.を指定してセーブファイルをロードする
        public void Load(int fileno) {

            Config config = Singleton<ConfigAccessor>.Instance().Get();

            // Relies on commandManager already existing, which MainProcess guarantees before
            // calling here.
            UserData data = Persistent.LoadUserFile(fileno);
            commandManager.Init(data);
            InterruptCommand(true);

            scenarioName = data.scenarioName;

            CommandResult result = new CommandResult();

            TextAsset asset = Resources.Load("Scenario/" + scenarioName) as TextAsset;
            using (BinaryReader scriptReader = new BinaryReader(new MemoryStream(asset.bytes), System.Text.Encoding.Unicode)) {
                int totalCmdNum = scriptReader.ReadInt16();
                commandOffset = new int[totalCmdNum];
                for (int i = 0; i < totalCmdNum; i++) {
                    commandOffset[i] = scriptReader.ReadInt32();
                }

                // Replays from command 0, running each command synchronously through ProcessAtLoad
                // until the saved index is reached. Jumps are followed exactly as in MainProcess,
                // so branches taken before saving are retraced. Example: with a saved index of 25,
                // commands 0 to 24 run and currentCmdNo is left at 25 for MainProcess to seek to.
                currentCmdNo = 0;
                while (currentCmdNo < data.currentCmdNo) {

                    currentCmd = scriptReader.ReadByte();
                    string[] args = new string[config.commandArgsNum[currentCmd]];
                    for (int i = 0; i < args.Length; i++) {
                        args[i] = scriptReader.ReadString();
                    }
                    commandManager.ProcessAtLoad(currentCmd, args, result);

                    currentCmdNo++;

                    // The jump is applied before the loop test, so a save made on the command a
                    // jump lands on stops the replay there and MainProcess runs that command.
                    if (result.nextCommandNo != -1) {
                        scriptReader.BaseStream.Seek(commandOffset[result.nextCommandNo], SeekOrigin.Begin);
                        currentCmdNo = result.nextCommandNo;
                        result.nextCommandNo = -1;
                    }
                }
            }

            // Called only after every replayed command has gone through ProcessAtLoad.
            commandManager.PostLoad();
            Debug.Log("Load Complete");
        }

        // true を返したらコマンド番号の更新を行わず、MainProcess() から抜ける
        private bool CommandProcessEnd(CommandResult result) {

            // 次のシナリオがあったら移る
            if (!string.IsNullOrEmpty(result.nextScript)) {
                // Starts a fresh MainProcess coroutine with the same Engine and manager and
                // returns true, so the current loop and its reader end. The new run takes
                // scenarioName unless StaticData.scenarioSpecify is set. A next scene only ends
                // the loop, because the scene change happens after the loop in MainProcess. When
                // both are set, the script branch wins.
                scenarioName = result.nextScript;
                result.nextScript = null;
                StartCoroutine(MainProcess(false));
                return true;
            }
            // 次のシーンがあったら移る
            else if (!string.IsNullOrEmpty(result.nextScene)) {
                return true;
            }

            return false;
        }

        // メッセージ画面をクリックした時の処理
        public void OnClickDisplay() {
            commandManager.OnClickDisplay();
        }
        // IFボタンをクリックした時の処理
        public void OnClickIfButton(int id) {
            commandManager.OnClickIfButton(id);
        }

        // Skipボタンをクリックした時の処理
        public bool ToggleSkipText() {
            return commandManager.ToggleSkipText();
        }
        // Autoボタンをクリックした時の処理
        public bool ToggleAutoText() {
            return commandManager.ToggleAutoText();
        }
        // ウェイトコマンドの割り込み設定をする
        public void InterruptCommand(bool interrupt) {
            commandManager.InterruptCommand(interrupt);
        }
        // Skip を設定する
        public void EnableSkipText(bool enable) {
            commandManager.EnableSkipText(enable);
        }
        // Auto を設定する
        public void EnableAutoText(bool enable) {
            commandManager.EnableAutoText(enable);
        }
        // バックログの表示・非表示を設定する
        public bool EnableBacklog(bool enable, Action callbackAtClose = null) {

            // メッセージ表示かIFかを判定する
            if (!IsCurrentCommandMessage() && !IsCurrentCommandIf()) {
                // Outside message and IF or choice commands CommandManager is not called at all,
                // and false tells the caller nothing changed.
                return false;
            }

            return commandManager.EnableBacklog(enable, callbackAtClose);
        }

        // 現在処理しているコマンド番号を取得する
        public int GetCurrentCommand() {
            // Returns the opcode byte, not the position in the script.
            return currentCmd;
        }
        // 現在処理しているコマンドがIfであるか判定する
        public bool IsCurrentCommandIf() {
            return currentCmd == (int)CommandManager.Ids.If2WithVar
                || currentCmd == (int)CommandManager.Ids.If2WithId
                || currentCmd == (int)CommandManager.Ids.If3WithVar
                || currentCmd == (int)CommandManager.Ids.If3WithId
                || currentCmd == (int)CommandManager.Ids.If4WithVar;
        }
        // 現在処理しているコマンドがメッセージであるか判定する
        public bool IsCurrentCommandMessage() {
            return currentCmd == (int)CommandManager.Ids.Message
                || currentCmd == (int)CommandManager.Ids.MessageWithSpeaker
                || currentCmd == (int)CommandManager.Ids.MessageWithSpeakerIcon;
        }
        // バックログを表示中であるか取得する
        public bool IsShowBacklog() {
            return commandManager.IsShowBacklog();
        }
        // バックログの情報を取得する
        public BacklogInfo GetBacklogInfo() {
            return commandManager.GetBacklogInfo();
        }

        // このコンポーネントがアタッチされているゲームオブジェクトの直下にある全ゲームオブジェクトのアクティブ状態を変更する
        public void SetActive(bool active) {
            // Only direct children are toggled; the Engine's own object stays active, so
            // coroutines running on this component keep going.
            foreach (Transform child in transform) {
                child.gameObject.SetActive(active);
            }
        }

    }

    /// <summary>
    /// Every getter fetches the tables from ParameterAccessor on each call and indexes them
    /// directly by id, so an id past a table's length throws IndexOutOfRangeException.
    /// </summary>
    public static class Parameter {

        /// 以下には画像や音声などの静的なデータにアクセスする静的メソッドが並ぶ
        /// parameterはstaticではないので、インスタンス参照を渡すのは面倒である
        /// そのためそれらのデータを扱う場合はこのクラスを経由して参照を得ることになる

        public enum DisplayEffect {
            Vibrate,
            Swirl,
            UVMoving,
        }
        public enum TextEffect {
            TextBig,
            TextVibrate,
        }
        public enum CharacterEffect {
            Vibrate,
            Vibrate2,
            Nod,
            Nod2,
            Weary,
            MoveLeft,
            MoveRight,
        }
        public enum CharacterEffectReplace {
            Warp,
            Noise,
        }
        public enum CharacterShowAnime {
            FadeIn,
            Immediate,
            FromBelow,
            Spark,
            Heart,
            FadeInOverWrite,
            ScaleUpWidth,
        }
        public enum CharacterPosition {
            LeftMost,
            Left,
            Center,
            Right,
            RightMost,
        }
        public enum SoundOption {
            OneShot,
            Loop,
        }
        public enum WipeEffect {
            Black,
            White,
            Left2Right,
            Right2Left,
            Up2Down,
            Down2Up,
        }
        public enum Effect {
            WhiteParticle,
        }
        public enum BacklogButton {
            Close,
            BackPage,
            ForwardPage,
        }
        public enum TextOverlayType {
            /// <summary>
            /// Awake compares config.textOverlayType against these as ints, so 0, 1 and 2 must keep
            /// this order.
            /// </summary>
            FrameWithImage,
            FrameWithName,
            Background,
        }

        /// <summary>
        /// キャラクタ立ち絵のテクスチャを返す
        /// </summary>
        /// <param name="id">キャラクタID 1～</param>
        public static Sprite GetCharacterBodyById(int id) {
            // キャラクタIDから、 Parameter に定義した情報を取り出して、それを渡してSpriteを生成する

            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            // Sizes come from the キャラクタ table. LoadImage resizes the texture to the decoded image,
            // but the sprite rect still uses the table values, so the image must be at least that
            // large.
            int width = gParam.characterBodyWidth[id];
            int height = gParam.characterBodyHeight[id];
            byte[] data = Common.ReadAllBytes(gParam.character[id], System.Text.Encoding.ASCII);
            Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
            texture.LoadImage(data);
            // Clamp stops pixels at one edge from sampling the opposite edge.
            texture.wrapMode = UnityEngine.TextureWrapMode.Clamp;

            // A pivot of Vector2.zero places the sprite's origin at its bottom-left corner.
            return Sprite.Create(texture, new Rect(0.0f, 0.0f, width, height), Vector2.zero);
        }

        /// <summary>
        /// キャラクタ表情のテクスチャを返す
        /// </summary>
        /// <param name="id">キャラクタID 1～</param>
        public static Sprite GetCharacterFaceById(int id, int faceId) {
            // キャラクタIDから、 Parameter に定義した情報を取り出して、それを渡してSpriteを生成する

            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            int width = gParam.characterFaceWidth[id];
            int height = gParam.characterFaceHeight[id];
            // Reuses the folder of the body path, the text before its first '/', and appends the
            // file name from characterFace[faceId]. For example, a body path "Chara01/body.png"
            // with face "smile.png" gives "Chara01/smile.png"; only the first segment is kept, so
            // any deeper subfolders are dropped.
            byte[] data = Common.ReadAllBytes(gParam.character[id].Split('/')[0] + "/" + gParam.characterFace[faceId], System.Text.Encoding.ASCII);
            Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
            texture.LoadImage(data);
            texture.wrapMode = UnityEngine.TextureWrapMode.Clamp;

            return Sprite.Create(texture, new Rect(0.0f, 0.0f, width, height), Vector2.zero);
        }

        public static Vector2 GetCharacterBodyPositionById(int id, int posId) {
            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            // x adds the character's own offset to the slot x from 表示場所, while y is the character
            // offset alone. Example: characterBodyOfsX 20 and characterPosition[2] 400 give x 420.
            return new Vector2(gParam.characterBodyOfsX[id] + gParam.characterPosition[posId], gParam.characterBodyOfsY[id]);
        }

        public static Vector2 GetCharacterBodyResolution(int id) {
            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            return new Vector2(gParam.characterBodyWidth[id], gParam.characterBodyHeight[id]);
        }

        public static Vector2 GetCharacterFacePositionById(int id) {
            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            return new Vector2(gParam.characterFaceOfsX[id], gParam.characterFaceOfsY[id]);
        }

        public static Vector2 GetCharacterFaceResolution(int id) {
            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            return new Vector2(gParam.characterFaceWidth[id], gParam.characterFaceHeight[id]);
        }

        /// <summary>
        /// 画像のテクスチャを返す
        /// </summary>
        /// <param name="id">画像ID 1～</param>
        public static Sprite GetImageById(int id) {
            // 画像IDから、 Parameter に定義した情報を取り出して、それを渡してSpriteを生成する

            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            int width = gParam.imageWidth[id];
            int height = gParam.imageHeight[id];
            byte[] data = Common.ReadAllBytes(gParam.imageFilepath[id], System.Text.Encoding.ASCII);
            Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
            texture.LoadImage(data);
            texture.wrapMode = UnityEngine.TextureWrapMode.Clamp;

            return Sprite.Create(texture, new Rect(0.0f, 0.0f, width, height), Vector2.zero);
        }

        /// <summary>
        /// 背景の画像を返す
        /// </summary>
        /// <param name="id">背景ID 1～</param>
        public static Sprite GetBackgroundById(int id) {
            // 背景IDから、 Parameter に定義した情報を取り出して、それを渡してSpriteを生成する

            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            Structures.Config config = Singleton<ConfigAccessor>.Instance().Get();
            // Unlike the other image getters this loads through Resources and takes the rect from
            // config.bgWidth and bgHeight, so every background shares one resolution.
            return Sprite.Create((Texture2D)Resources.Load(gParam.bg[id]), new Rect(0, 0, config.bgWidth, config.bgHeight), UnityEngine.Vector2.zero);
        }

        /// <summary>
        /// 効果音のオーディオクリップを返す
        /// </summary>
        /// <param name="id">効果音ID 1～</param>
        public static AudioClip GetSEById(int id) {
            // 効果音IDから、 Parameter に定義した情報を取り出して、それを渡してAudioClipを生成する

            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            return (AudioClip)Resources.Load(gParam.se[id]);
        }

        /// <summary>
        /// 音声のオーディオクリップを返す
        /// </summary>
        /// <param name="id">音声ID 1～</param>
        public static AudioClip GetVoiceById(int id) {
            // 音声IDからリソースのパスを組み立てて、AudioClipを読み込む

            return (AudioClip)Resources.Load("Sound/Voice/" + id.ToString("D3"));
        }

        /// <summary>
        /// BGMのオーディオクリップを返す
        /// </summary>
        /// <param name="id">BGM ID 1～</param>
        public static AudioClip GetBGMById(int id) {
            // BGM IDから、 Parameter に定義した情報を取り出して、それを渡してAudioClipを生成する

            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            return (AudioClip)Resources.Load(gParam.bgm[id]);
        }

        /// <summary>
        /// Casting to the enum and calling ToString yields the member name, so ids follow
        /// declaration order: DisplayEffect 1 gives "Swirl". An id with no member gives its digits,
        /// for example TextEffect 5 gives "5", and reordering members changes what scripts mean.
        /// </summary>
        public static string GetDisplayEffectById(int id) {
            return ((DisplayEffect)id).ToString();
        }
        public static string GetTextEffectById(int id) {
            return ((TextEffect)id).ToString();
        }
        public static string GetCharacterEffectById(int id) {
            return ((CharacterEffect)id).ToString();
        }
        public static string GetCharacterEffectReplaceById(int id) {
            return ((CharacterEffectReplace)id).ToString();
        }

        public static string GetSceneNameById(int id) {
            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            return gParam.sceneName[id];
        }

        public static string[] GetSysSE() {
            Structures.Parameter gParam = Singleton<ParameterAccessor>.Instance().Get();
            return gParam.sysse;
        }

    }
}
