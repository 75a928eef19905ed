/*
 * Holds one shared Stopwatch; Start replaces it with a freshly started instance, and both Write
 * methods read that shared field.
 */
using System.Diagnostics;

namespace Belrador.SL2
{
  public static class MyStopWatch
  {
    #region Private Fields

    private static Stopwatch _Stp;

    #endregion

    public static void Start()
    {
      _Stp = Stopwatch.StartNew();
    }

    public static void WriteTicks()
    {
      var stp = _Stp;
    }
    public static void WriteMS()
    {
      var stp = _Stp;
    }
  }
}
