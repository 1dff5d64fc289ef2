/*
 * Gives the zero-, one- and two-argument restartable coroutine runners one shared name,
 * CoroutineInterruptable, told apart by type-parameter count. Each subclass only passes its
 * callback to the base.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Utility {
  /// <summary>
  /// コルーチンの再生を中断できるクラス
  /// </summary>
  public class CoroutineInterruptable : CroutineInterruptableNonArg {
    public CoroutineInterruptable(Func<IEnumerator> callback) : base (callback) {
    }
  }

  public class CoroutineInterruptable<T> : CroutineInterruptableArg1<T> {
    public CoroutineInterruptable(Func<T, IEnumerator> callback) : base(callback) {
    }
  }

  public class CoroutineInterruptable<T1, T2> : CroutineInterruptableArg2<T1, T2> {
    public CoroutineInterruptable(Func<T1, T2, IEnumerator> callback) : base(callback) {
    }
  }
}
