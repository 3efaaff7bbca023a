// Stand-in for Xam.Plugin.Connectivity (Plugin.Connectivity.Abstractions): IConnectivity and its change event.
using System;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Only IsConnected and ConnectivityChanged; the plugin's interface has more members.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}
