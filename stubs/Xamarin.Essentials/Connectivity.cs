// Stand-in for Xamarin.Essentials (Connectivity): network access follows the device's airplane
// mode, read from GRADSKOOKO_OFFLINE or the file "offline" in the data folder. Only the members
// GradskoOko calls.
using System;
using System.IO;
using System.Threading;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
    }

    public static class Connectivity
    {
        private const int PollMilliseconds = 1000;
        private static readonly object _lock = new object();
        private static EventHandler<ConnectivityChangedEventArgs> _changed;
        private static Timer _timer;
        private static NetworkAccess _last;

        /// <summary>
        /// Internet, or None while GRADSKOOKO_OFFLINE is 1/true or the data folder holds "offline".
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                string offline = Environment.GetEnvironmentVariable("GRADSKOOKO_OFFLINE");
                bool isOffline = offline == "1"
                    || string.Equals(offline, "true", StringComparison.OrdinalIgnoreCase)
                    || File.Exists(DeviceData.PathOf("offline"));
                return isOffline ? NetworkAccess.None : NetworkAccess.Internet;
            }
        }

        /// <summary>
        /// The setting is polled once a second while anyone is subscribed; a change is raised on
        /// the polling thread.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (_lock)
                {
                    if (_changed == null)
                    {
                        _last = NetworkAccess;
                        _timer = new Timer(Poll, null, PollMilliseconds, Timeout.Infinite);
                    }

                    _changed += value;
                }
            }
            remove
            {
                lock (_lock)
                {
                    _changed -= value;
                    if (_changed == null && _timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                }
            }
        }

        private static void Poll(object state)
        {
            EventHandler<ConnectivityChangedEventArgs> handler = null;
            NetworkAccess access;
            lock (_lock)
            {
                access = NetworkAccess;
                if (_changed != null && access != _last)
                {
                    _last = access;
                    handler = _changed;
                }
            }

            try
            {
                handler?.Invoke(null, new ConnectivityChangedEventArgs());
            }
            finally
            {
                // One-shot and re-armed after the handlers ran, so polls never overlap.
                lock (_lock)
                {
                    _timer?.Change(PollMilliseconds, Timeout.Infinite);
                }
            }
        }
    }
}
