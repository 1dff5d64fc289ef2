/*
 * Restartable coroutine runner: each Start stops the coroutine it last launched on the given
 * MonoBehaviour, then starts a fresh one from the callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Utility {

  public class CroutineInterruptableNonArg {
    private Func<IEnumerator> callback;
    private Coroutine coroutine;

    public CroutineInterruptableNonArg(Func<IEnumerator> callback){
      this.callback = callback;
    }

    public void Start(MonoBehaviour mono){
      if(this.coroutine != null){
        mono.StopCoroutine(this.coroutine);
      }
      this.coroutine = mono.StartCoroutine(this.callback());
    }
  }
}
