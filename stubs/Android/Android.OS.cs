// Stand-in for Xamarin.Android: Android.OS (Bundle, Build, Handler and Message on the device's main loop, Environment).
using System;
using Xamarin.Forms;

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { O = 26 }

    public static class Build
    {
        public static class VERSION
        {
            // The device plays an Android 8.0 phone.
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }

    public class Message { }

    // Messages sent with a delay are run by the main loop's timers.
    public class Handler
    {
        readonly Action<Message> handler;
        public Handler(Action<Message> handler) { this.handler = handler; }

        public bool SendMessageDelayed(Message msg, long delayMillis)
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(delayMillis), () => { handler(msg); return false; });
            return true;
        }
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";
    }
}
