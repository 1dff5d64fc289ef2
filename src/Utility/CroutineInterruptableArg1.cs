/*
 * Restartable one-argument runner: Start stops the last coroutine it launched, then runs the
 * callback with the new argument, so only the latest run continues.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Utility {

  public class CroutineInterruptableArg1<T> {
    private Func<T, IEnumerator> callback;
    private Coroutine coroutine;

    public CroutineInterruptableArg1(Func<T, IEnumerator> callback){
      this.callback = callback;
    }

    public void Start(MonoBehaviour mono, T arg){
      if(this.coroutine != null){
        mono.StopCoroutine(this.coroutine);
      }
      this.coroutine = mono.StartCoroutine(this.callback(arg));
    }
  }
}
