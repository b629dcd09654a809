using System.Diagnostics;

namespace GARVETOR
{
    /// <summary>
    /// Times out once its time has passed since the last start or restart.
    /// Times are in microseconds, so 1000 * 1000L is 1 s.
    /// </summary>
    public class GarvetorTimer
    {
        private long timeout;
        private bool isStarted = false;
        private Stopwatch watch = new Stopwatch();

        public GarvetorTimer(long timeout)
        {
            this.timeout = timeout;
        }

        public void start(long timeout)
        {
            this.timeout = timeout;
            restart();
        }

        public void restart()
        {
            watch.Restart();
            isStarted = true;
        }

        public void stop()
        {
            watch.Stop();
            isStarted = false;
        }

        public bool isTimeout()
        {
            // 10 ticks of a TimeSpan make 1 microsecond.
            return isStarted && watch.Elapsed.Ticks / 10 >= timeout;
        }
    }
}
