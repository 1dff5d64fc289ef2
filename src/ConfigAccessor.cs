/*
 * Gives the one Config, parsed once from the config data shipped under Resources.
 */
using UnityEngine;
using ScriptEngine.Structures;

public class ConfigAccessor {
  private Config config;

  private ConfigAccessor(){
  }

  public Config Get(){
    if(this.config == null){
      this.config = ScriptEngine.Parser.Config(Resources.Load<TextAsset>("Data/Config").bytes);
    }
    return this.config;
  }
}
