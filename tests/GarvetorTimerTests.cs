using System.Threading;
using Xunit;

namespace GARVETOR
{
    public class GarvetorTimerTests
    {
        [Fact]
        public void times_out_only_while_started_and_after_its_time()
        {
            // 1 ms, checked after a 50 ms sleep.
            var timer = new GarvetorTimer(1000);
            Thread.Sleep(50);
            Assert.False(timer.isTimeout());

            timer.restart();
            Thread.Sleep(50);
            Assert.True(timer.isTimeout());

            timer.stop();
            Assert.False(timer.isTimeout());

            // start replaces the time: 60 s has not passed at once.
            timer.start(60 * 1000 * 1000L);
            Assert.False(timer.isTimeout());

            timer.start(1000);
            Thread.Sleep(50);
            Assert.True(timer.isTimeout());
        }
    }
}
