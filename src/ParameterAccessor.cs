/*
 * Gives the one Parameter, parsed once from the parameter tables shipped under Resources.
 */
using UnityEngine;
using ScriptEngine.Structures;

public class ParameterAccessor {
  private Parameter parameter;

  private ParameterAccessor(){
  }

  public Parameter Get(){
    if(this.parameter == null){
      this.parameter = ScriptEngine.Parser.Parameter(Resources.Load<TextAsset>("Data/Parameter").bytes);
    }
    return this.parameter;
  }
}
