/*
 * Shows one progress dialog and short toasts through Android widgets. The dialog is created
 * non-cancelable on the first show call and reused after that, so later calls only update its
 * message and progress, and dismiss before the first show does nothing. Every toast, success and
 * error ones included, dismisses the dialog first.
 */
using Android.App;
using Android.Widget;
using Framework.Services;
using Xamarin.Forms;

namespace Framework.Droid
{
    /// <summary>
    /// 加载框 (ProgressDialog) 与提示 (Toast)
    /// </summary>
    public class ProgressHUD : IProgressHUD
    {
        ProgressDialog dialog;

        public void show(string status, float progress = -1)
        {
            if (dialog == null)
            {
                dialog = new ProgressDialog(Forms.Context);
                dialog.SetCancelable(false);
            }
            dialog.SetMessage(status);
            // Negative progress, such as the default -1, gives a spinner; 42.7 gives a bar at 42,
            // because the cast truncates.
            dialog.Indeterminate = progress < 0;
            if (progress >= 0)
                dialog.Progress = (int)progress;
            if (!dialog.IsShowing)
                dialog.Show();
        }

        public void dismiss()
        {
            dialog?.Dismiss();
        }

        public void showToast(string message, bool centered)
        {
            dismiss();
            Toast.MakeText(Forms.Context, message, ToastLength.Short).Show();
        }

        public void showSuccess(string message)
        {
            showToast(message, true);
        }

        public void showError(string message)
        {
            showToast(message, true);
        }
    }
}
