// Stand-in for CommonLibrary.Timer (DSTimer, ITimeUpdateReceiver), written from the calls the GroundSchool library makes.
using System;
using System.Diagnostics;

namespace CommonLibrary.Timer
{
    public interface ITimeUpdateReceiver
    {
        void TimeUpdated(string timeText);
    }

    /// <summary>Measures running time and pushes it, as hh:mm:ss, to its receiver every second while it runs.</summary>
    public class DSTimer
    {
        private readonly ITimeUpdateReceiver receiver;
        private readonly Stopwatch stopwatch = new Stopwatch();
        private System.Threading.Timer ticker;

        public DSTimer(ITimeUpdateReceiver receiver)
        {
            this.receiver = receiver;
        }

        public bool IsRunning => stopwatch.IsRunning;

        public TimeSpan Elapsed => stopwatch.Elapsed;

        public void Start()
        {
            stopwatch.Start();
            ticker = ticker ?? new System.Threading.Timer(_ => receiver.TimeUpdated(Elapsed.ToString(@"hh\:mm\:ss")), null, 1000, 1000);
        }

        public void Stop()
        {
            stopwatch.Stop();
            ticker?.Dispose();
            ticker = null;
        }
    }
}
