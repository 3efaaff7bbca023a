// Stand-in for Xam.Plugin.Connectivity: CrossConnectivity.Current, the device's network state, which the device switches.
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly ConnectivityImplementation current = new ConnectivityImplementation();

        public static IConnectivity Current
        {
            get { return current; }
        }

        // The device switches the network off (false) and on (true). Raises ConnectivityChanged, on the
        // calling thread, only when the state changes.
        public static void SetConnected(bool isConnected)
        {
            current.SetConnected(isConnected);
        }
    }

    class ConnectivityImplementation : IConnectivity
    {
        readonly object locker = new object();
        bool isConnected = true;

        public bool IsConnected
        {
            get { lock (locker) return isConnected; }
        }

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        internal void SetConnected(bool value)
        {
            lock (locker)
            {
                if (isConnected == value)
                    return;
                isConnected = value;
            }
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = value });
        }
    }
}
