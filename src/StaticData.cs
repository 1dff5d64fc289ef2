/*
 * Holder for values shared across scenes; the private constructor leaves creation to reflection
 * such as Singleton<T>.Instance, which StaticData.Instance() is.
 */
using ScriptEngine.Structures;

public class StaticData : Utility.Singleton<StaticData> {
  private StaticData(){

  }

  public SystemData systemData;
  public bool isSaveScene;
  public int loadFileNo;
  public int currentScenarioID;
  public bool extraOpenFirstTime;
  public bool extraScenario1OpenFirstTime;
  public bool extraScenario2OpenFirstTime;
  public int lastClearRoot;
  public string scenarioSpecify;
}
