using System;
using System.Timers;

using Android.Widget;

namespace PELDERIX.Mobile
{
    /// <summary>
    /// A countdown to a limit. It ticks once a second with the time left, on a timer thread, and
    /// ends when the limit passes or Stop is called.
    /// </summary>
    public class TimeLimit
    {
        public delegate void EventHandlerTick(TimeLimit timeLimit, TextView txtLimit, string dateLimitPrev);
        public delegate void EventHandlerEnd(TimeLimit timeLimit, TextView txtLimit, bool success, string msg);

        public event EventHandlerTick OnLimitTick;
        public event EventHandlerEnd OnLimitEnd;

        /// <summary>
        /// Kept for the caller.
        /// </summary>
        public object Tag;

        Timer mTimer;
        DateTime mLimit;
        TextView mTxtLimit;
        bool IsStopped;

        public void Load(DateTime limit)
        {
            Load(limit, null);
        }

        public void Load(DateTime limit, TextView txtLimit)
        {
            mLimit = limit;
            mTxtLimit = txtLimit;
            mTimer = new Timer(1000);
            mTimer.Elapsed += Tick;
            mTimer.Start();
        }

        void Tick(object sender, ElapsedEventArgs e)
        {
            TimeSpan remaining = mLimit - DateTime.Now;
            lock (this)
            {
                if (IsStopped)
                    return;
            }

            if (remaining <= TimeSpan.Zero)
            {
                Stop(false, "Time limit end !");
                return;
            }

            if (OnLimitTick != null)
                OnLimitTick(this, mTxtLimit, remaining.ToString(remaining.TotalHours >= 1 ? @"h\:mm\:ss" : @"mm\:ss"));
        }

        public void Stop(bool success, string msg)
        {
            Destroy();
            if (OnLimitEnd != null)
                OnLimitEnd(this, mTxtLimit, success, msg);
        }

        /// <summary>
        /// Stops the countdown without raising anything.
        /// </summary>
        public void Destroy()
        {
            lock (this)
            {
                IsStopped = true;
                if (mTimer != null)
                    mTimer.Dispose();
            }
        }
    }
}
