/*
 * Scope guards for using blocks. The constructor runs init at once, and Dispose runs cleanup when
 * the block exits, even on an exception. The generic form keeps init's result as Item, or
 * default(T) when init is null, and hands it to cleanup.
 */
using System;

namespace Utility {
  public class RAIIGuard : IDisposable {

    public RAIIGuard(Action init, Action cleanup){
      this.Cleanup = cleanup;

      if(init != null){
        init();
      }
    }

    void IDisposable.Dispose(){
      if(this.Cleanup != null){
        this.Cleanup();
      }
    }

    private Action Cleanup {get; set;}
  }

  public class RAIIGuard<T> : IDisposable {
    public RAIIGuard(Func<T> init, Action<T> cleanup){
      this.Cleanup = cleanup;
      this.Item = init != null ? init() : default(T);
    }

    void IDisposable.Dispose(){
      if(this.Cleanup != null){
        this.Cleanup(this.Item);
      }
    }

    private Action<T> Cleanup {get; set;}
    public T Item { get; private set; }
  }
}
