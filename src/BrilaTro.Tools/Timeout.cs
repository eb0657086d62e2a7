using System.Diagnostics;

namespace BrilaTro.Tools
{
    /// <summary>
    /// Class used for timeout purpose based on a call2end stopwatch
    /// </summary>
    public class Timeout
    {
        #region Constants
        /// <summary>
        /// Default timeout value in ms
        /// </summary>
        public const long DefaultTime = 10000;
        #endregion

        #region Members
        private long timeMs;
        private Stopwatch stopwatch;
        #endregion

        #region Constructors
        /// <summary>
        /// Private so that every timeout is created already running through Start.
        /// </summary>
        private Timeout(long time)
        {
            timeMs = time;
            stopwatch = new Stopwatch();
            stopwatch.Start();
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Tells if the timeout has expired or not
        /// </summary>
        public bool HasTimeLeft
        {
            get
            {
                // Expiry is reached once elapsed time equals the limit, so a limit of 0 or less
                // reports no time left on the first check.
                bool timeLeft = stopwatch.ElapsedMilliseconds < timeMs;
                if (!timeLeft)
                {
                    // Stopping freezes TimeElapsed at the moment expiry was first observed; later
                    // checks stay false because elapsed never shrinks.
                    stopwatch.Stop();
                }

                return timeLeft;
            }
        }

        /// <summary>
        /// Keeps counting after HasTimeLeft turns false until it is read once or Stop is called.
        /// </summary>
        public long TimeElapsed
        {
            get
            {
                return stopwatch.ElapsedMilliseconds;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Starts a timeout of the default value
        /// </summary>
        /// <returns>The timeout object</returns>
        public static Timeout Start()
        {
            return Start(DefaultTime);
        }

        /// <summary>
        /// Starts a timeout of the given value
        /// </summary>
        /// <param name="time">The value of the timeout in milliseconds</param>
        /// <returns>The timeout object</returns>
        public static Timeout Start(long time)
        {
            return new Timeout(time);
        }

        public void Stop()
        {
            stopwatch.Stop();
        }
        #endregion
    }
}
