/*
 * Extension helpers: call a Func<T>, and test an int against a bit mask; 6.CheckBitAll(2) is true
 * and 6.CheckBitAny(9) is false. Vector copies with one component replaced (xx, yy) or moved (ay).
 */
using System;
using UnityEngine;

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

static public class VectorExtension {
  static public Vector3 xx(this Vector3 src, float x){
    src.x = x;
    return src;
  }

  static public Vector2 yy(this Vector2 src, float y){
    src.y = y;
    return src;
  }

  static public Vector2 ay(this Vector2 src, float dy){
    src.y += dy;
    return src;
  }
}
