/*
 * Event arguments that hand the ProfilerMark given to the constructor to MarkSet handlers.
 */
using System;

namespace BrilaTro.Tools.Profiler
{
    public class ProfilerEventArgs : EventArgs
    {
        public ProfilerEventArgs(ProfilerMark mark)
        {
            this.Mark = mark;
        }

        public ProfilerMark Mark { get; protected set; }
    }
}
