/*
 * Extension helpers: call a Func<T>, and test an int against a bit mask; 6.CheckBitAll(2) is true
 * and 6.CheckBitAny(9) is false.
 */
using System;

static public class Extension {
  static public T Invoke<T>(this Func<T> func) {
    return func();
  }
}

static public class IntegerExtension {
  static public bool CheckBitAll(this int src, int target){
    return (src & target) == target;
  }

  static public bool CheckBitAny(this int src, int target){
    return (src & target) != 0;
  }
}
