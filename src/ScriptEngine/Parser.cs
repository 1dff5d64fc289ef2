/*
 * Decodes two packed byte blobs into the Config and Parameter structures. Both read strictly in
 * sequence with a running offset: one-byte counts and lengths, UTF-16 little-endian text, and
 * fixed-width numbers. Because every count and length is a single byte, no array, name or cell can
 * exceed 255 entries or bytes. Config reads a fixed field layout, while Parameter first reads
 * named string tables into a dictionary and then copies fixed rows out by table name.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using ScriptEngine.Structures;

namespace ScriptEngine {
    public static class Parser {

        public static Config Config(byte[] data) {

            // Layout: 1 byte N, then N bytes of argument counts indexed by opcode, 1 byte overlay
            // type, 1 byte name length L, L bytes of UTF-16 name, then 49 fixed bytes (six 2-byte
            // ints, one 1-byte font size, nine 4-byte floats). Example: N 60 and a 10-character
            // name make the blob 1+60+1+1+20+49 = 132 bytes.
            Config config = new Config();

            int offset = 0;
            // コマンド毎の引数の数、を格納した数値配列 (サイズ、中身)
            int argsNumArraySize = data[offset++];
            // Each byte becomes the number of string arguments read for the opcode equal to its
            // index, so the array must cover every opcode a script uses.
            config.commandArgsNum = data.Skip(offset).Take(argsNumArraySize).Select(b => (int)b).ToArray();
            offset += argsNumArraySize;
            // ウィンドウ表示の装飾の種類を表すint型(サイズ、中身)
            config.textOverlayType = data[offset++];
            // スタートスクリプト名の文字数
            int startScriptNameSize = data[offset++];
            // スタートスクリプト名
            byte[] nameData = data.Skip(offset).Take(startScriptNameSize).ToArray();
            config.startScriptName = System.Text.Encoding.Unicode.GetString(nameData);
            offset += startScriptNameSize;
            // スタートスクリプトID
            byte[] startScriptId = data.Skip(offset).Take(2).ToArray();
            offset += 2;
            // デフォルトフォントサイズ
            int defaultFontSize = data[offset++];
            // デフォルトテキスト速度
            byte[] defaultTextSpeed = data.Skip(offset).Take(4).ToArray();
            offset += 4;
            // 一文字複数回分のディレイ
            byte[] autoTextInterval = data.Skip(offset).Take(4).ToArray();
            offset += 4;
            // 背景画像の解像度 幅
            byte[] bgWidth = data.Skip(offset).Take(2).ToArray();
            offset += 2;
            // 背景画像の解像度 高さ
            byte[] bgHeight = data.Skip(offset).Take(2).ToArray();
            offset += 2;
            // キャラクタ表情の解像度 幅
            byte[] charaFaceWidth = data.Skip(offset).Take(2).ToArray();
            offset += 2;
            // キャラクタ表情の解像度 高さ
            byte[] charaFaceHeight = data.Skip(offset).Take(2).ToArray();
            offset += 2;
            // キャラクタフェードイン時間
            byte[] charaFadeTime = data.Skip(offset).Take(4).ToArray();
            offset += 4;
            // キャラクタフェードイン時間(スキップ時)
            byte[] charaFadeTimeSkip = data.Skip(offset).Take(4).ToArray();
            offset += 4;
            // キャラクタ表情フェードイン時間
            byte[] charaFaceFadeTime = data.Skip(offset).Take(4).ToArray();
            offset += 4;
            // キャラクタ表情フェードイン時間(スキップ時)
            byte[] charaFaceFadeTimeSkip = data.Skip(offset).Take(4).ToArray();
            offset += 4;
            // メッセージオーバーレイのフェードイン時間
            byte[] messageOverlayFadeTime = data.Skip(offset).Take(4).ToArray();
            offset += 4;
            // メッセージオーバーレイの背景色の透過率(highest)
            byte[] messageOverlayAlpha = data.Skip(offset).Take(4).ToArray();
            offset += 4;
            // IF時の.ボタンの表示時間
            byte[] ifButtonFadeTime = data.Skip(offset).Take(4).ToArray();
            offset += 4;
            // 改行キャラ数
            byte[] charCountForLineBreak = data.Skip(offset).Take(2).ToArray();
            offset += 2;

            // ToInt16 reads two bytes and ToSingle four, in the machine's byte order, so on the
            // usual little-endian platforms the file must be little-endian. A slice left short
            // because the data ended early makes BitConverter throw.
            config.startScriptId = BitConverter.ToInt16(startScriptId, 0);
            config.defaultFontSize = defaultFontSize;
            config.defaultTextSpeed = BitConverter.ToSingle(defaultTextSpeed, 0);
            config.autoTextInterval = BitConverter.ToSingle(autoTextInterval, 0);
            config.bgWidth = BitConverter.ToInt16(bgWidth, 0);
            config.bgHeight = BitConverter.ToInt16(bgHeight, 0);
            config.charaFaceWidth = BitConverter.ToInt16(charaFaceWidth, 0);
            config.charaFaceHeight = BitConverter.ToInt16(charaFaceHeight, 0);
            config.charaFadeTime = BitConverter.ToSingle(charaFadeTime, 0);
            config.charaFadeTimeSkip = BitConverter.ToSingle(charaFadeTimeSkip, 0);
            config.charaFaceFadeTime = BitConverter.ToSingle(charaFaceFadeTime, 0);
            config.charaFaceFadeTimeSkip = BitConverter.ToSingle(charaFaceFadeTimeSkip, 0);
            config.messageOverlayFadeTime = BitConverter.ToSingle(messageOverlayFadeTime, 0);
            config.messageOverlayAlpha = BitConverter.ToSingle(messageOverlayAlpha, 0);
            config.ifButtonFadeTime = BitConverter.ToSingle(ifButtonFadeTime, 0);
            config.charCountForLineBreak = BitConverter.ToInt16(charCountForLineBreak, 0);

            return config;
        }

        public static Structures.Parameter Parameter(byte[] data) {

            Structures.Parameter param = new Structures.Parameter();
            int offset = 0;
            // Layout: 1 byte table count; then, for each table, a 1-byte name length, the UTF-16
            // name, 1 byte column count C, 1 byte row count R, then R rows of C cells, each cell a
            // 1-byte length followed by UTF-16 text. Each inner list in map holds one row.
            Dictionary<string, List<List<string>>> map = new Dictionary<string, List<List<string>>>();

            // 全パラメータのサイズ
            int allSize = data[offset++];
            for (int i = 0; i < allSize; ++i) {
                // パラメータ名のサイズ
                int nameSize = data[offset++];
                // パラメータ名
                byte[] keyData = data.Skip(offset).Take(nameSize).ToArray();
                offset += nameSize;
                string key = System.Text.Encoding.Unicode.GetString(keyData);
                // 列
                int columnSize = data[offset++];
                // 行
                int rowSize = data[offset++];

                List<List<string>> valueList = new List<List<string>>();
                for (int j = 0; j < rowSize; ++j) {
                    // j 行目のデータ (名称データ車)
                    List<string> row = new List<string>();
                    for (int k = 0; k < columnSize; ++k) {
                        // k 列目の長さ
                        int valueSize = data[offset++];
                        // k 列目のデータ (名称データ)
                        byte[] valueData = data.Skip(offset).Take(valueSize).ToArray();
                        offset += valueSize;
                        row.Add(System.Text.Encoding.Unicode.GetString(valueData));
                    }
                    valueList.Add(row);
                }
                // Dictionary.Add throws ArgumentException when two tables share a name.
                map.Add(key, valueList);
            }

            // Each row of a table is one property and each column one id, so character[3] and
            // characterBodyWidth[3] both come from column 3. A missing table name throws
            // KeyNotFoundException, a table with too few rows throws ArgumentOutOfRangeException,
            // and int.Parse or float.Parse throw FormatException on a cell that is not a number.
            param.character = map["キャラクタ"][0].ToArray();
            param.characterBodyWidth = map["キャラクタ"][1].Select(e => int.Parse(e)).ToArray();
            param.characterBodyHeight = map["キャラクタ"][2].Select(e => int.Parse(e)).ToArray();
            param.characterFaceWidth = map["キャラクタ"][3].Select(e => int.Parse(e)).ToArray();
            param.characterFaceHeight = map["キャラクタ"][4].Select(e => int.Parse(e)).ToArray();
            param.characterBodyOfsX = map["キャラクタ"][5].Select(e => float.Parse(e, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            param.characterBodyOfsY = map["キャラクタ"][6].Select(e => float.Parse(e, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            param.characterFaceOfsX = map["キャラクタ"][7].Select(e => float.Parse(e, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            param.characterFaceOfsY = map["キャラクタ"][8].Select(e => float.Parse(e, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            param.characterFace = map["表情"][0].ToArray();
            param.imageFilepath = map["画像"][0].ToArray();
            param.imageWidth = map["画像"][1].Select(e => int.Parse(e)).ToArray();
            param.imageHeight = map["画像"][2].Select(e => int.Parse(e)).ToArray();
            param.bg = map["背景"][0].ToArray();
            param.se = map["SE"][0].ToArray();
            param.sysse = map["環境SE"][0].ToArray();
            param.bgm = map["BGM"][0].ToArray();
            // One x value per display slot; GetCharacterBodyPositionById indexes it by posId.
            param.characterPosition = map["表示場所"][0].Select(e => float.Parse(e, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            param.sceneName = map["シーン"][0].ToArray();
            // The column order fixes scenario ids: Engine stores a scenario name's index in this
            // array as currentScenarioID.
            param.scenarioID = map["シナリオID"][0].ToArray();

            return param;
        }

    }
}
