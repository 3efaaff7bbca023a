// Stand-in for Xamarin.Android: Android.App (activities and their attribute, the progress dialog), run by the device.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using PhoneDevice;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : Context
    {
        public Window Window { get; } = new Window();
        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        // The device drives the lifecycle through these.
        internal void Create() => OnCreate(null);
        internal void Start() => OnStart();
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();
        internal void ActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        // As Android: Back down starts tracking, Back up that was tracked calls OnBackPressed.
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back) return false;
            e.StartTracking();
            return true;
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back || !e.IsTracking) return false;
            OnBackPressed();
            return true;
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void Finish() => Phone.Current.Finish(this);

        public void StartActivityForResult(Intent intent, int requestCode) => Phone.Current.StartActivity(this, intent, requestCode);
    }

    // A dialog with a message and, when not indeterminate, a progress bar; the device prints it while it shows.
    public class ProgressDialog
    {
        public ProgressDialog(Context context) { }
        public string Message { get; private set; }
        public bool Indeterminate { get; set; } = true;
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public bool IsShowing { get; private set; }
        public void SetMessage(string message) => Message = message;
        /// <summary>
        /// SetCancelable does nothing in this stub, unlike Android, where it decides whether Back
        /// cancels the dialog.
        /// </summary>
        public void SetCancelable(bool flag) { }
        /// <summary>
        /// Show adds the dialog to the device's list on every call, so a second call lists it
        /// twice, unlike Android, where show on a dialog already showing adds nothing.
        /// </summary>
        public void Show() { IsShowing = true; Phone.Current.Dialogs.Add(this); }
        public void Dismiss() { IsShowing = false; Phone.Current.Dialogs.Remove(this); }
        public override string ToString() => (Message ?? "") + (Indeterminate ? " (…)" : $" ({Progress}/{Max})");
    }
}
