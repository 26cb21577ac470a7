using System;
using System.Collections.Generic;
using System.Threading;

namespace Slogan
{
    /// <summary>
    /// Named waits between a worker and the callback or dialog that answers it: Wait starts a
    /// fresh wait on a key, runs the action that triggers the answer and blocks until SetSignal
    /// on the same key (or the timeout, -1 for none); GetState then tells what the answer was.
    /// </summary>
    public class WaitManager
    {
        /// <summary>
        /// The answer on a key: State as signalled (false when none came), ErrCode with it.
        /// </summary>
        public class SignalState
        {
            public bool State { get; set; }

            public int ErrCode { get; set; }
        }

        private class WaitEntry
        {
            public readonly ManualResetEventSlim Signal = new ManualResetEventSlim(false);

            public SignalState State = new SignalState();
        }

        public static WaitManager Instance { get; } = new WaitManager();

        private readonly Dictionary<string, WaitEntry> entries = new Dictionary<string, WaitEntry>();

        private WaitManager()
        {
        }

        private WaitEntry GetEntry(string key)
        {
            lock (entries)
            {
                if (!entries.TryGetValue(key, out WaitEntry entry))
                {
                    entry = new WaitEntry();
                    entries[key] = entry;
                }
                return entry;
            }
        }

        /// <summary>
        /// Waits for the next SetSignal on key; action runs after the wait is set up, so an answer
        /// it causes at once is not lost. With keepState the answer stays for GetState, otherwise
        /// the key is dropped after the wait. True when the answer came in time.
        /// </summary>
        public bool Wait(string key, int millisecondsTimeout, Action action = null, bool keepState = false)
        {
            WaitEntry entry = GetEntry(key);
            lock (entries)
            {
                entry.Signal.Reset();
                entry.State = new SignalState();
            }
            action?.Invoke();
            bool signalled = entry.Signal.Wait(millisecondsTimeout);
            if (!keepState)
            {
                lock (entries)
                {
                    if (entries.TryGetValue(key, out WaitEntry current) && current == entry)
                    {
                        entries.Remove(key);
                    }
                }
            }
            return signalled;
        }

        /// <summary>
        /// Answers the wait on key (an empty key is ignored).
        /// </summary>
        public void SetSignal(string key, bool state, int errCode = 0)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            WaitEntry entry = GetEntry(key);
            lock (entries)
            {
                entry.State = new SignalState { State = state, ErrCode = errCode };
                entry.Signal.Set();
            }
        }

        public SignalState GetState(string key)
        {
            lock (entries)
            {
                return entries.TryGetValue(key, out WaitEntry entry) ? entry.State : new SignalState();
            }
        }
    }
}
