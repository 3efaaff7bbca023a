/*
 * Shows and hides the platform HUD from any thread by posting every call to the main thread. Show
 * with no message shows the HUD with empty text and -1. With a message, Android always shows a
 * toast, while other platforms show success or error depending on isSuccess.
 */
using Framework.Services;
using Xamarin.Forms;
using Framework.Utils;

namespace DaiLi
{
	public class DialogManager
	{
		public static void Show(string message = null, bool isSuccess = false)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
                if (message == null)
                {
                    DependencyService.Get<IProgressHUD>().show("", -1);
                }
                else
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        DependencyService.Get<IProgressHUD>().showToast(message, true);
                    }
                    else
                    {
                        if (isSuccess)
                            DependencyService.Get<IProgressHUD>().showSuccess(message);
                        else
                            DependencyService.Get<IProgressHUD>().showError(message);
                    }
                }
			});
		}

		public static void Dismiss()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				DependencyService.Get<IProgressHUD>().dismiss();
			});
		}
	}

	
}
