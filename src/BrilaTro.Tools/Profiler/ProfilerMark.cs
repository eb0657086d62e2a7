using System;

namespace BrilaTro.Tools.Profiler
{
    /// <summary>
    /// One entry of the profiler. Its time is in milliseconds since the profiler stopwatch last
    /// started.
    /// </summary>
    public class ProfilerMark
    {
        #region Ctor
        public ProfilerMark(ProfilerMarkType type, string name, long elapsedMilliseconds, object source)
        {
            this.Type = type;
            this.Name = name;
            this.ElapsedMilliseconds = elapsedMilliseconds;
            this.Source = source;
            // Stays -1 unless this is a Stop mark with a matching Start. The profiler sets it
            // through the public setter.
            this.Duration = -1;
        }
        #endregion

        #region Instance Properties
        /// <summary>
        /// Gets the computed duration of the mark, i.e. of a complete Start/Stop
        /// </summary>
        public long Duration { get; set; }

        /// <summary>
        /// Gets the elapsed milliseconds since the beginning of the measuring
        /// </summary>
        public long ElapsedMilliseconds { get; protected set; }

        /// <summary>
        /// Gets the name of the mark
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets the type of mark
        /// </summary>
        public ProfilerMarkType Type { get; protected set; }

        /// <summary>
        /// Gets an optional source for improving accuracy in multithreaded use.
        /// </summary>
        public object Source { get; protected set; }

        /// <summary>
        /// Gets the independent longen mark name
        /// </summary>
        public string LongName
        {
            get
            {
                string name = this.Name;
                if (Source != null)
                {
                    // E.g. a source of type Loader and name "read" give "Loader::read". Only the
                    // type name is used, so two sources of one type share a long name.
                    name = string.Format("{1}::{0}",this.Name,this.Source.GetType().Name);
                }
                return name;
            }
        }
                
        #endregion

        #region object overrides

        /// <summary>
        /// <see cref="System.Object.ToString"/>
        /// </summary>
        public override string ToString()
        {
            return this.LongName;
        }
        #endregion
    }
}
