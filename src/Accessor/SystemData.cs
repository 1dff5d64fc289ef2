/*
 * Reads and writes the system settings in StaticData.systemData: text and auto speeds, skip mode,
 * the four volumes, the unlock flags (bits of flag1) and the already-read lines; Save writes them
 * through Persistent.
 */
using Utility;

namespace Accessor {
  public static class SystemData {
    public enum SkipMode {
      OnlyReaded,
      ReadAndUnread,
    }

    /// <summary>
    /// Each member's ordinal is its bit index in flag1, from CLEAR_AI1_ROOT at bit 0 to
    /// PRIVILEGE_WALLPAPER at bit 15, so reordering or inserting members changes what flags already
    /// saved in system.dat mean.
    /// </summary>
    public enum SystemFlag {
      CLEAR_AI1_ROOT,
      CLEAR_AI2_ROOT,
      CLEAR_EXTRA1_ROOT,
      CLEAR_EXTRA2_ROOT,
      CG_OPEN_1,
      CG_OPEN_2,
      CG_OPEN_3,
      CG_OPEN_4,
      CG_OPEN_5,
      CG_OPEN_6,
      CG_OPEN_7,
      CG_OPEN_8,
      SOUND_OPEN_1,
      SOUND_OPEN_2,
      SOUND_OPEN_3,
      PRIVILEGE_WALLPAPER,
    }

    // 音量の段階数 (0 は消音)
    public const int kVolumeLevelMax = 5;
    // 速度の段階 (Slow, Slower, Normal, Faster, Fast) ごとの待ち時間の倍率
    private static readonly float[] kSpeedRates = { 2f, 1.5f, 1f, 0.5f, 0.25f };

    /// <summary>
    /// Every method reaches the settings through this property, so the first call of any of them
    /// loads system.dat, or builds the defaults, and later calls share that one record; setters
    /// change only this in-memory copy until Save runs.
    /// </summary>
    private static ScriptEngine.Structures.SystemData Data {
      get {
        var staticData = Singleton<StaticData>.Instance();
        if(staticData.systemData == null){
          staticData.systemData = Persistent.LoadSystemFile();
        }
        return staticData.systemData;
      }
    }

    public static bool CheckFlag(SystemFlag flag){
      // Passes a one-bit mask built from the ordinal: CG_OPEN_1, ordinal 4, gives 1 << 4 = 16.
      return Data.flag1.CheckBitAll(1 << (int)flag);
    }

    public static void SetFlag(SystemFlag flag){
      // Only ever sets the bit; nothing in this class clears one.
      Data.flag1 |= 1 << (int)flag;
    }

    // 一文字あたりの秒数
    public static float GetTextSpeed(){
      // The stored level indexes kSpeedRates, so it must lie in 0..4: with a default of 0.05
      // seconds, level 2 gives 0.05 and level 4 gives 0.0125; a level outside that range throws
      // here, not in the setter.
      return Singleton<ConfigAccessor>.Instance().Get().defaultTextSpeed * kSpeedRates[Data.textSpeed];
    }

    public static float GetTextSpeedAlready(){
      return Singleton<ConfigAccessor>.Instance().Get().defaultTextSpeed * kSpeedRates[Data.textSpeedAlready];
    }

    // オートで次に進むまでの秒数
    public static float GetAutoInterval(){
      return Singleton<ConfigAccessor>.Instance().Get().autoTextInterval * kSpeedRates[Data.autoInterval];
    }

    public static SkipMode GetSkipMode(){
      // The stored int is cast without a check, so a value other than 0 or 1 gives a SkipMode that
      // matches neither member.
      return (SkipMode)Data.skipMode;
    }

    public static float GetVolumeBGM(){
      // The float cast avoids integer division: level 3 gives 3 / 5 = 0.6, level 0 gives silence;
      // the level is not clamped.
      return (float)Data.levelBGM / kVolumeLevelMax;
    }

    public static float GetVolumeSE(){
      return (float)Data.levelSE / kVolumeLevelMax;
    }

    public static float GetVolumeVoice(){
      return (float)Data.levelVoice / kVolumeLevelMax;
    }

    public static float GetVolumeSysSE(){
      return (float)Data.levelSystemSE / kVolumeLevelMax;
    }

    public static void SetTextSpeed(int level){
      // Setters store the raw level unchecked; a bad speed level only fails when a Get method
      // indexes kSpeedRates with it.
      Data.textSpeed = level;
    }

    public static void SetTextSpeedAlready(int level){
      Data.textSpeedAlready = level;
    }

    public static void SetAutoInterval(int level){
      Data.autoInterval = level;
    }

    public static void SetSkipMode(int mode){
      Data.skipMode = mode;
    }

    public static void SetVolumeBGM(int level){
      Data.levelBGM = level;
    }

    public static void SetVolumeSE(int level){
      Data.levelSE = level;
    }

    public static void SetVolumeSysSE(int level){
      Data.levelSystemSE = level;
    }

    public static bool CheckFlagAlreadyRead(int scenarioId, int textId){
      // The first index is a row of the table and the second a text ID, and both are bounded by
      // the table's size, which LoadSystemFile sets; an index outside it throws.
      return Data.alreadyReadIds[scenarioId, textId] != 0;
    }

    public static void SetFlagAlreadyRead(int scenarioId, int textId){
      Data.alreadyReadIds[scenarioId, textId] = 1;
    }

    public static void Save(){
      // Writes the whole record, including the already-read table, replacing the earlier file.
      Persistent.SaveSystemFile(Data);
    }
  }
}
