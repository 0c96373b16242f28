/*
 * A timer that adds xCore.ElapsedGameTime on each active Update, exposes Progress as Elapsed over
 * Duration, and raises Completed once Elapsed passes Duration. ClearOnStop decides whether the
 * counters reset when the timer stops or when it starts.
 */
using System;

namespace Dragonfly
{
  public class xTimer
  {
    public float Elapsed;
    public float Duration;
    public float Progress;
    public float ProgressSquared;

    public bool IsActive;
    public bool ClearOnStop = true;
    public bool CalculateProgressSquared;

    public event EventHandler Completed;

    public xTimer(float duration)
    {
      Duration = duration;
    }

    public void OnCompleted()
    {
      if (Completed != null) { Completed(this, null); }
    }
    public void Update()
    {
      if (IsActive)
      {
        Elapsed += xCore.ElapsedGameTime;
        // Progress can exceed 1 on the final update; with Duration 1 and Elapsed 1.02 it is 1.02
        // before Stop runs.
        Progress = Elapsed / Duration;
        if (CalculateProgressSquared) { ProgressSquared = (float)Math.Pow(Progress, 2); }

        if (Elapsed > Duration) 
        { 
          // Stop runs before Completed, so with ClearOnStop true the handlers already see Elapsed
          // and Progress at 0.
          Stop(); 
          OnCompleted(); 
        }
      }
    }

    public void Start() 
    {
      // With ClearOnStop true, Start keeps the current Elapsed and resumes from it.
      if (!ClearOnStop) { Elapsed = 0; Progress = 0; ProgressSquared = 0; }
      IsActive = true; 
    }
    public void Start(float duration) 
    { 
      if (!ClearOnStop) { Elapsed = 0; Progress = 0; ProgressSquared = 0; }
      Duration = duration;
      IsActive = true;
    }
    public void Stop() 
    { 
      if (ClearOnStop) { Elapsed = 0; Progress = 0; ProgressSquared = 0; }
      IsActive = false;
    }
    public void Restart() 
    {
      Elapsed = 0; Progress = 0; ProgressSquared = 0; Start(); 
    }
    public void Restart(float duration) 
    {
      Elapsed = 0; Progress = 0; ProgressSquared = 0; Start(duration); 
    }
    public void Pause() { IsActive = false; }
    public void UnPause() { IsActive = true; }
  }
}
