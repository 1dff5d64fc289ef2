/*
 * Static coroutine builders for timed waits, condition waits, delayed actions and value
 * interpolation.
 */
using System.Collections;
using UnityEngine;
using System;

namespace Utility {
  public class CoroutineUtil {

    static public IEnumerator WaitForSeconds(float seconds){
      yield return new WaitForSeconds(seconds);
    }

    static public IEnumerator WaitForCondition(Func<bool> func){
      while(func()){
        yield return null;
      }
      yield break;
    }

    static public IEnumerator WaitForSecondsThenProcess(float seconds, Action action){
      yield return new WaitForSeconds(seconds);
      action();
    }

    /// <summary>
    /// Each frame adds Time.deltaTime and passes Mathf.Lerp(from, to, elapsed/time clamped to 0..1)
    /// to update_. For example, 1 to 0 over 2 s gives 0.5 at 1 s. The loop ends when update_
    /// returns true or the fraction reaches 1, then finish_ runs.
    /// </summary>
    static public IEnumerator Lerp(float from, float to, float time, Func<float, bool> update_, Action finish_ = null){
      var elapsed = 0f;
      Func<bool> process = () => {
        elapsed += Time.deltaTime;
        var t     = Mathf.Clamp01(elapsed / time);
        if(update_(Mathf.Lerp(from, to, t))){
          return true;
        }
        return t == 1f;
      };

      while(!process()){
        yield return null;
      }

      if(finish_ != null){
        finish_();
      }
    }
  }
}
