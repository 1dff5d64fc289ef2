/*
 * Restartable two-argument runner: Start stops the last coroutine it launched, then runs the
 * callback with both new arguments, so only the latest run continues.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Utility {

  public class CroutineInterruptableArg2<T1, T2> {
    private Func<T1, T2, IEnumerator> callback;
    private Coroutine coroutine;

    public CroutineInterruptableArg2(Func<T1, T2, IEnumerator> callback){
      this.callback = callback;
    }

    public void Start(MonoBehaviour mono, T1 arg1, T2 arg2){
      if(this.coroutine != null){
        mono.StopCoroutine(this.coroutine);
      }
      this.coroutine = mono.StartCoroutine(this.callback(arg1, arg2));
    }
  }
}
