namespace LansaRel.API
{
  using System;
  using System.Reflection;

  /// <summary>
  /// The condition that causes this exception is defined below:
  /// 
  /// <para>-Some real exception contents were set up,and accompany with the invocations
  /// about methods of interface.</para>
  /// </summary>
  public class LansaRelException : ApplicationException
  {
    /// <summary>
    /// Reflection calls wrap the callee's exception in TargetInvocationException. The wrapper is
    /// stripped so InnerException and the message reflect the real cause. Every construction also
    /// writes a log entry.
    /// </summary>
    internal LansaRelException(
      string msg,
      Exception innerException) :
      base(msg, 
      innerException is System.Reflection.TargetInvocationException ? ((TargetInvocationException)innerException).InnerException : innerException)
    {
      Log.MakeLog(this);
    }


    internal LansaRelException(
      Exception innerException) :
      this(innerException is System.Reflection.TargetInvocationException ? ((TargetInvocationException)innerException).InnerException.Message : innerException.Message, innerException)
    {
    }
  }
}
