/*
 * Wraps a start mark from a SimpleProfiler so that the matching stop mark can be recorded once and
 * its duration returned.
 */
using System;

namespace BrilaTro.Tools.Profiler
{
  public class ProfilerMarkHandle
  {
    public SimpleProfiler Profiler { get; protected set; }

    public ProfilerMark Mark { get; protected set; }

    private bool hasSetStopMark;

    public ProfilerMarkHandle(SimpleProfiler profiler, ProfilerMark mark)
    {
      this.Profiler = profiler;
      this.Mark = mark;
    }

    public long SetStopMark()
    {
      // Returns -1 when a stop was already recorded through this handle or the wrapped mark is not
      // a start mark.
      if (hasSetStopMark) return -1;
      if (Mark.Type != ProfilerMarkType.Start) return -1;

      hasSetStopMark = true;
      var newMark = Profiler.Mark(ProfilerMarkType.Stop, Mark.Name, Mark.Source);
      return newMark.Mark.Duration;
    }
  }
}
