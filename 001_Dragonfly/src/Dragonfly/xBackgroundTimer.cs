/*
 * A timer that adds itself to xCore.Timers as soon as it is constructed.
 */
namespace Dragonfly
{
  public class xBackgroundTimer : xTimer
  {
    public xBackgroundTimer(float duration) : base(duration)
    {
      xCore.Timers.Add(this);
    }
  }
}
