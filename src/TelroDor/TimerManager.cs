using System;
using System.Collections.Generic;

namespace TelroDor
{
    /// <summary>
    /// Game-time scheduler driven by Game.Update, so it stands still while the game is paused or
    /// stopped. Timers are added and cancelled by id, also from inside a timer's own callback.
    /// </summary>
    public class TimerManager
    {
        private class Timer
        {
            public int Id;
            public float Interval;
            public int Repeat;              // 0 = 无限次
            public int FireCount;
            public float Remaining;          // 距下次触发的时间
            public bool UseRealTime;
            public bool IsCancelled;
            public Action Callback;
        }

        private static TimerManager _instance;

        public static TimerManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TimerManager();
                }

                return _instance;
            }
        }

        private int _idGenerator;
        private bool _isPause;
        private List<Timer> _timers = new List<Timer>();
        private List<Timer> _updating = new List<Timer>();

        private TimerManager()
        {
        }

        /// <summary>
        /// The first call comes delay seconds from now, then one every interval seconds; repeat is
        /// the number of calls, 0 for no end. Ticks on game time.
        /// </summary>
        public int AddTimer(float interval, int repeat, float delay, Action action)
        {
            return Add(interval, repeat, delay, action, false);
        }

        /// <summary>
        /// Same as AddTimer but ticks on real (unscaled) time.
        /// </summary>
        public int AddDeltaTimer(float interval, int repeat, float delay, Action action)
        {
            return Add(interval, repeat, delay, action, true);
        }

        private int Add(float interval, int repeat, float delay, Action action, bool useRealTime)
        {
            Timer timer = new Timer();
            timer.Id = ++_idGenerator;
            timer.Interval = interval;
            timer.Repeat = repeat;
            timer.Remaining = delay;
            timer.UseRealTime = useRealTime;
            timer.Callback = action;
            _timers.Add(timer);
            return timer.Id;
        }

        /// <summary>
        /// Unknown or already finished ids are ignored.
        /// </summary>
        public void CancelTimer(int id)
        {
            for (int i = 0; i < _timers.Count; i++)
            {
                if (_timers[i].Id == id)
                {
                    _timers[i].IsCancelled = true;
                    _timers.RemoveAt(i);
                    return;
                }
            }
        }

        public void PauseAllTimer()
        {
            _isPause = true;
        }

        public void RecoverAllTimer()
        {
            _isPause = false;
        }

        public void CancelAllTimer()
        {
            foreach (Timer timer in _timers)
            {
                timer.IsCancelled = true;
            }
            _timers.Clear();
        }

        /// <summary>
        /// Works on a copy of the list: timers added by a callback start counting from the next
        /// update, and a timer cancelled by a callback does not fire again.
        /// </summary>
        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (_isPause)
            {
                return;
            }

            _updating.Clear();
            _updating.AddRange(_timers);
            foreach (Timer timer in _updating)
            {
                if (timer.IsCancelled)
                {
                    continue;
                }

                timer.Remaining -= timer.UseRealTime ? realElapseSeconds : elapseSeconds;
                while (timer.Remaining <= 0 && !timer.IsCancelled)
                {
                    timer.FireCount++;
                    if (timer.Repeat > 0 && timer.FireCount >= timer.Repeat)
                    {
                        CancelTimer(timer.Id);
                    }
                    timer.Callback?.Invoke();
                    if (timer.Interval <= 0)
                    {
                        // 间隔为 0 时每次更新只触发一次
                        timer.Remaining = 0;
                        break;
                    }
                    timer.Remaining += timer.Interval;
                }
            }
            _updating.Clear();
        }
    }
}
