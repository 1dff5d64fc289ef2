/*
 * Files under Application.persistentDataPath: the system settings, the nine save slots (three
 * pages of three) and their screen captures. Records are written field by field with
 * BinaryWriter.
 */
using System;
using System.IO;
using UnityEngine;
using ScriptEngine.Structures;
using Utility;

public static class Persistent {
  // 既読フラグを持てるテキストIDの数
  private const int kTextIdMax = 1024;
  // 直前に撮った画面
  private static byte[] lastCapture;

  private static string GetPath(string name){
    return Path.Combine(Application.persistentDataPath, name);
  }

  /// <summary>
  /// With no file this returns defaults without writing them; otherwise it reads fields in exactly
  /// the order SaveSystemFile writes them.
  /// </summary>
  public static SystemData LoadSystemFile(){
    var path = GetPath("system.dat");
    if(!File.Exists(path)){
      // 初期設定: 速度は中間、音量は最大、フラグなし
      var data = new SystemData();
      // Level 2 picks rate 1 (Normal) in the speed table; skipMode, both flag words and
      // firstPlayVersion keep their default zero, so skipping starts at OnlyReaded.
      data.textSpeed = 2;
      data.textSpeedAlready = 2;
      data.autoInterval = 2;
      data.levelBGM = Accessor.SystemData.kVolumeLevelMax;
      data.levelSE = Accessor.SystemData.kVolumeLevelMax;
      data.levelVoice = Accessor.SystemData.kVolumeLevelMax;
      data.levelSystemSE = Accessor.SystemData.kVolumeLevelMax;
      // One row for each entry of the parameter table's scenarioID, each with room for 1024 text
      // IDs.
      data.alreadyReadIds = new int[Singleton<ParameterAccessor>.Instance().Get().scenarioID.Length, kTextIdMax];
      return data;
    }

    // A file shorter than this layout makes BinaryReader throw partway through.
    using(var reader = new BinaryReader(File.OpenRead(path))){
      var data = new SystemData();
      data.textSpeed = reader.ReadInt32();
      data.textSpeedAlready = reader.ReadInt32();
      data.autoInterval = reader.ReadInt32();
      data.levelBGM = reader.ReadInt32();
      data.levelSE = reader.ReadInt32();
      data.levelVoice = reader.ReadInt32();
      data.levelSystemSE = reader.ReadInt32();
      data.skipMode = reader.ReadInt32();
      // The size comes from the file rather than from Parameter, so a saved table keeps its old
      // shape; arguments are evaluated left to right, rows first, matching the write order.
      data.alreadyReadIds = new int[reader.ReadInt32(), reader.ReadInt32()];
      for(int i = 0; i < data.alreadyReadIds.GetLength(0); i++){
        // The inner loop runs over the last index, the same row-major order in which foreach
        // enumerated the array when it was saved.
        for(int j = 0; j < data.alreadyReadIds.GetLength(1); j++){
          data.alreadyReadIds[i, j] = reader.ReadInt32();
        }
      }
      data.flag1 = reader.ReadInt32();
      data.flag2 = reader.ReadInt32();
      data.firstPlayVersion = reader.ReadInt32();
      return data;
    }
  }

  public static void SaveSystemFile(SystemData data){
    Directory.CreateDirectory(Application.persistentDataPath);
    // File.Create truncates an existing file, so the old settings are fully replaced.
    using(var writer = new BinaryWriter(File.Create(GetPath("system.dat")))){
      writer.Write(data.textSpeed);
      writer.Write(data.textSpeedAlready);
      writer.Write(data.autoInterval);
      writer.Write(data.levelBGM);
      writer.Write(data.levelSE);
      writer.Write(data.levelVoice);
      writer.Write(data.levelSystemSE);
      writer.Write(data.skipMode);
      writer.Write(data.alreadyReadIds.GetLength(0));
      writer.Write(data.alreadyReadIds.GetLength(1));
      // foreach over an int[,] runs row by row: a 2 by 1024 table writes row 0's 1024 values, then
      // row 1's.
      foreach(var id in data.alreadyReadIds){
        writer.Write(id);
      }
      writer.Write(data.flag1);
      writer.Write(data.flag2);
      writer.Write(data.firstPlayVersion);
    }
  }

  // 空きスロットなら null
  public static UserData LoadUserFile(int slot){
    // The slot number is put straight into the name, so slot 3 maps to user3.dat.
    var path = GetPath("user" + slot + ".dat");
    if(!File.Exists(path)){
      return null;
    }

    using(var reader = new BinaryReader(File.OpenRead(path))){
      var data = new UserData();
      // ToBinary and FromBinary round-trip the DateTime together with its kind.
      data.saveDate = DateTime.FromBinary(reader.ReadInt64());
      data.scenarioName = reader.ReadString();
      data.title = reader.ReadString();
      // A presence flag precedes the memo, so a null memo is read back as null instead of as an
      // empty string.
      data.memo = reader.ReadBoolean() ? reader.ReadString() : null;
      data.currentCmdNo = reader.ReadInt32();
      data.isLock = reader.ReadBoolean();
      var count = reader.ReadInt32();
      for(int i = 0; i < count; i++){
        data.resultIf.Add(reader.ReadInt32());
      }
      return data;
    }
  }

  public static void SaveUserFile(UserData data, int slot){
    Directory.CreateDirectory(Application.persistentDataPath);
    // BinaryWriter throws on a null string, so scenarioName and title must be set; only memo is
    // guarded.
    using(var writer = new BinaryWriter(File.Create(GetPath("user" + slot + ".dat")))){
      writer.Write(data.saveDate.ToBinary());
      writer.Write(data.scenarioName);
      writer.Write(data.title);
      writer.Write(data.memo != null);
      if(data.memo != null){
        writer.Write(data.memo);
      }
      writer.Write(data.currentCmdNo);
      writer.Write(data.isLock);
      writer.Write(data.resultIf.Count);
      foreach(var result in data.resultIf){
        writer.Write(result);
      }
    }
  }

  /// <summary>
  /// mono を渡すとその場で画面を撮る。null ならば直前に撮った画面をスロットのサムネイルとして保存する。
  /// </summary>
  public static void SaveScreenCapture(MonoBehaviour mono, int slot){
    // mono only chooses this branch and is otherwise unused; the capture is kept in memory and
    // written to no slot yet.
    if(mono != null){
      var texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
      texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
      texture.Apply();
      lastCapture = texture.EncodeToPNG();
      return;
    }

    // Without an earlier capture nothing is written and any older image for the slot stays; the
    // same capture can be written to several slots.
    if(lastCapture != null){
      Directory.CreateDirectory(Application.persistentDataPath);
      File.WriteAllBytes(GetPath("capture" + slot + ".png"), lastCapture);
    }
  }

  // 撮っていなければ null
  public static Sprite LoadScreenCapture(int slot){
    var path = GetPath("capture" + slot + ".png");
    if(!File.Exists(path)){
      return null;
    }

    // The size given here is replaced by the PNG's own size when LoadImage decodes it.
    var texture = new Texture2D(Screen.width, Screen.height);
    texture.LoadImage(File.ReadAllBytes(path));
    // A zero pivot puts the sprite's origin at its bottom-left corner.
    var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    sprite.name = "capture" + slot;
    return sprite;
  }
}
