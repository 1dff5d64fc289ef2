/*
 * Lazily creates one shared T by reflecting on T's non-public parameterless constructor. T must
 * have such a constructor, or GetConstructor returns null and Invoke throws.
 */
using System;
using System.Reflection;


namespace Utility {
  public class Singleton<T> {
    static private T instance;

    protected Singleton(){
    }

    static public T Instance() {
      if(instance == null) {
        Type[] arg_types = {};
        var constructor = typeof(T)
            .GetConstructor(BindingFlags.NonPublic|BindingFlags.Instance, null, arg_types, null);
        object[] carg = {};
        instance = (T)constructor.Invoke(carg);
      }
      return instance;
    }
  }
}
