/*
 * Create helpers whose type arguments are inferred from the items, for two- and three-item Tuple
 * values, and the two Tuple classes they make.
 */
using System;

namespace Utility {
  static public class Tuple {
    static public Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2){
      return new Tuple<T1, T2>(item1, item2);
    }

    static public Tuple<T1, T2, T3> Create<T1, T2, T3>(T1 item1, T2 item2, T3 item3){
      return new Tuple<T1, T2, T3>(item1, item2, item3);
    }
  }

  public class Tuple<T1, T2> : System.Tuple<T1, T2> {
    public Tuple(T1 item1, T2 item2) : base(item1, item2){
    }
  }

  public class Tuple<T1, T2, T3> : System.Tuple<T1, T2, T3> {
    public Tuple(T1 item1, T2 item2, T3 item3) : base(item1, item2, item3){
    }
  }
}
