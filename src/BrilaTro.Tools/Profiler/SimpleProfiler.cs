using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace BrilaTro.Tools.Profiler
{
    /// <summary>
    /// Records marks against one stopwatch. A Stop mark is paired with the nearest earlier Start
    /// mark of the same name and source to give its duration.
    /// </summary>
    public class SimpleProfiler
    {
        #region Singelton
        /// <summary>
        /// Created lazily on first access to Default.
        /// </summary>
        static SimpleProfiler defaultInstance;
        #endregion

        #region Private Fields
        Stopwatch stopwatch;
        List<ProfilerMark> marks;
        readonly object syncRoot = new object();
        #endregion

        #region Ctors
        /// <summary>
        /// Creates a new Profiler
        /// </summary>
        public SimpleProfiler()
            : base()
        {
            this.stopwatch = new Stopwatch();
            this.marks = new List<ProfilerMark>();
        }
        #endregion

        #region Public Instance Methods
        /// <summary>
        /// Adds a new profiler mark.
        /// </summary>
        /// <param name="name">name of the mark</param>
        /// <returns>handle on activated mark</returns>
        public ProfilerMarkHandle Mark(string name)
        {
            return Mark(ProfilerMarkType.Default, name);
        }

        /// <summary>
        /// Adds a new profiler mark.
        /// </summary>
        /// <param name="type">type of the mark</param>
        /// <param name="name">name of the mark</param>
        /// <returns>handle on activated mark</returns>
        public ProfilerMarkHandle Mark(ProfilerMarkType type, string name)
        {
            return Mark(type, name, null);
        }

        /// <summary>
        /// Adds a new profiler mark.
        /// </summary>
        /// <param name="type">type of the mark</param>
        /// <param name="name">name of the mark</param>
        /// <param name="source">optional source for improving accuracy in multithreaded use</param>
        /// <returns>handle on activated mark</returns>
        public ProfilerMarkHandle  Mark(ProfilerMarkType type, string name, object source)
        {
            // The stopwatch starts on the first mark after a reset, so times count from that mark.
            InsureRunning();
            // The time is read before taking the lock, so waiting for the lock does not add to it.
            var mark = new ProfilerMark(type, name, this.stopwatch.ElapsedMilliseconds, source);

            lock (this.syncRoot)
            {
                this.marks.Add(mark);
                // Count - 1 is the new mark, so the search starts just below it. Only Stop marks
                // with a matching Start get a duration; all others keep -1.
                ProfilerMark start = FindStart(this.marks.Count - 1, mark);
                long duration = ComputeDuration(start, mark);
                mark.Duration = duration;
            }

            // Handlers run on the calling thread, outside the lock.
            OnMarkSet(mark);

            return new ProfilerMarkHandle(this, mark);
        }

        /// <summary>
        /// Stops the profiler
        /// </summary>
        public void Stop()
        {
            // "#Stop" is a Default mark, so it is never paired with "#Start".
            Mark("#Stop");
            this.stopwatch.Stop();
        }

        /// <summary>
        /// Starts the profiler
        /// </summary>
        public void Start()
        {
            // Start discards all earlier marks, so "#Start" lands at about 0 ms.
            Reset();
            Mark("#Start");
        }

        /// <summary>
        /// Resets the profiler and all recorded marks.
        /// </summary>
        public void Reset()
        {
            // The stopwatch is stopped and zeroed. The next Mark restarts it.
            this.stopwatch.Stop();
            lock (this.syncRoot)
            {
                this.marks.Clear();
            }
            this.stopwatch.Reset();
        }

        /// <summary>
        /// Prints a profile mark summary to the system console output.
        /// </summary>
        public void PrintSummary()
        {
            // Only Default and Stop marks are printed. Start marks show only through their Stop
            // line. A Stop without a matching Start is left out. Example: Start "load" at 10 ms
            // and Stop "load" at 35 ms print "load @ 10 ms for 25 ms".
            var sb = new StringBuilder();
            lock (this.syncRoot)
            {
                for (int i = 0; i < this.marks.Count; i++)
                {
                    ProfilerMark mark = this.marks[i];
                    switch(mark.Type)
                    {
                        case ProfilerMarkType.Default:
                            // mark name + elapsed ms
                            sb.AppendLine(string.Format("{0} @ {1} ms",mark.Name,mark.ElapsedMilliseconds));         
                            break;
                        case ProfilerMarkType.Stop:
                            // mark name + elapsed ms + duration since corresponding start
                            ProfilerMark start = FindStart(i, mark);
                            long duration = ComputeDuration(start, mark);
                            if (start != null)
                            {
                                sb.AppendLine(string.Format("{0} @ {1} ms for {2} ms",mark.Name,start.ElapsedMilliseconds,duration));
                            }
                            break;
                    }
                }
            }
            Console.Write(sb);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the default profiler instance.
        /// </summary>
        public static SimpleProfiler Default
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new SimpleProfiler();
                }
                return defaultInstance;
            }
        }

        /// <summary>
        /// Gets an array containing all recorded marks.
        /// </summary>
        /// <remakrs>This is a shallow copy list and modifications are not reflected.</remakrs>
        public ProfilerMark[] Marks
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.marks.ToArray();
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Is raised when a profiler mark was added
        /// </summary>
        public event EventHandler<ProfilerEventArgs> MarkSet;

        #endregion

        #region Private Methods
        private static long ComputeDuration(ProfilerMark start, ProfilerMark end)
        {
            if (start == null || end == null)
            {
                // -1 means no matching start, the same value a new mark holds.
                return -1;
            }
            return end.ElapsedMilliseconds - start.ElapsedMilliseconds;
        }

        private void OnMarkSet(ProfilerMark mark)
        {
            if (MarkSet != null)
            {
                MarkSet(this, new ProfilerEventArgs(mark));
            }
        }

        private void InsureRunning()
        {
            if (!this.stopwatch.IsRunning)
            {
                this.stopwatch.Start();
            }
        }

        /// <summary>
        /// Searches backwards, so the nearest earlier Start matches even if another Stop already
        /// used it. Source is compared by reference. Marks other than Stop give null.
        /// </summary>
        private ProfilerMark FindStart(int stopIndex, ProfilerMark endMark)
        {
            if (endMark.Type != ProfilerMarkType.Stop)
            {
                return null;
            }

            string startMarkName = endMark.Name;

            for (int i = stopIndex - 1; i >= 0; i--)
            {
                ProfilerMark current = this.marks[i];
                if (current.Type == ProfilerMarkType.Start &&
                    current.Name.Equals(startMarkName) &&
                    current.Source == endMark.Source    
                    )
                {
                    return current;
                }
            }
            return null;
        }

        #endregion
    }
}
