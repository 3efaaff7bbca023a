/*
 * Shows and edits the user's profile. The name comes from the UserInfoModel passed in, while
 * phone, level and avatar come from C.UserInfo. Two rows open password pages. TapHead_Tapped lets
 * the user pick or take a photo, and its Base64 text goes into the entity field. UpLoadImage then
 * posts it, shows the returned image and saves the updated C.UserInfo as JSON under
 * "UserInfo_App".
 */
using System;
using DaiLi.Control;
using C = DaiLi.Config.DefaultConfig;
using DaiLi.Enum;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using Framework.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Threading.Tasks;
using DaiLi.Pages.Withdrawal;
using Plugin.Connectivity;

namespace DaiLi.Pages
{
    public partial class PersonDataPage : ContentPage
    {
        private DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        /// <summary>
        /// Used only for the displayed name.
        /// </summary>
        UserInfoModel model = null;

        ImageCircle headImg = null;

        public PersonDataPage(UserInfoModel model)
        {
            this.model = model;
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);

            InitViews();
            InitMethod();
        }

        private void InitViews()
        {
			topBar.BackgroundColor = Color.Black;
			topBar.SetTitle("个人资料");
			topBar.SetLeftBtn("back");
			topBar.TitleLab.TextColor = Color.White;
			rootGrid.Children.Add(topBar, 0, 0);

			topBar.LeftButtonClick += (sender, e) =>
			{
				Navigation.PopAsync();
			};

            // 头像
            double imgHW = 40;
            // CornerRadius equals the 40-unit side, which makes the avatar round.
            headImg = new ImageCircle()
            {
                HeightRequest = imgHW,
                WidthRequest = imgHW,
				BorderColor = Color.Transparent,
				CornerRadius = (int)imgHW,
                Source = C.UserInfo.HeadImage,
                Aspect = Aspect.Fill
            };
            head.Children.Add(headImg, 3, 0);

            name.Text = model.UserName;
            phoneNum.Text = C.UserInfo.PhoneNum;
            // Area users show "大区" and any other level shows "董事".
            if (C.UserInfo.UserLevel == UserLevel.Area)
                memberPro.Text = "大区";
            else
                memberPro.Text = "董事";

        }

        // 通过触发手势识别器，使子Grid可点击
        private void InitMethod()
        {
            // 修改登录密码
            TapGestureRecognizer tapGesture0 = new TapGestureRecognizer();
            changePwd.GestureRecognizers.Add(tapGesture0);
            tapGesture0.Tapped += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Opens the password page with a reset title.
                    Navigation.PushAsync(new ForgotPwdPage("重设密码"));
                });
            };

            // 修改提款密码
            TapGestureRecognizer tapGesture1 = new TapGestureRecognizer();
            change_PayPwd.GestureRecognizers.Add(tapGesture1);
            tapGesture1.Tapped += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Changing the withdrawal password starts with the phone check page.
                    Navigation.PushAsync(new CheckPhoneNoPage());
                });
            };
        }

        private void TapHead_Tapped(object sender, EventArgs e)
        {
            var sheet = DisplayActionSheet("上传头像", "取消", "相册", "相机");

            // The continuation runs after the sheet closes and may be off the UI thread, so the
            // picker work is posted back to the main thread.
            sheet.ContinueWith(obj =>
            {

                System.Diagnostics.Debug.WriteLine(sheet.Result);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    IMediaPickerService picker = DependencyService.Get<IMediaPickerService>();
                    MediaPickerFile file = null;
                    // Cancel, or any other choice, leaves file null, so nothing is uploaded.
                    if (sheet.Result == "相册")
					{
						if (picker.IsPhotosSupported)
                            file = await picker.SelectPhotoAsync(true, 50);
					}
					else if (sheet.Result == "相机")
					{
						if (picker.IsCameraAvailable)
                            file = await picker.TakePhotoAsync(MediaPickerCameraOption.Front, true, 50);
					}

                    if (file != null)
                    {
                        // The upload body is an anonymous object with a content field, which
                        // UpLoadImage reads from this field.
                        entity = new { content = file.Base64Image };

                        DependencyService.Get<IProgressHUD>().show("", -1);

                        UpLoadImage();
                    }

                });
            });
        }

		/// <summary>
		/// Shared between TapHead_Tapped and UpLoadImage, and cleared once an upload finishes
		/// without an exception.
		/// </summary>
		object entity = null;

        private async void UpLoadImage()
        {
            try
			{
				UpLoadImageResultModel result = null;
				// The synchronous Post runs on a worker thread so the UI thread stays free while
				// waiting.
				await Task.Run(() => {
				    result = new HttpRequest().Post<object, UpLoadImageResultModel>(APIPath.Root + "UploadImage/Index.aspx", entity);
				});

                // A null result throws here and ends in the catch, which shows "上传失败".
                if (result.IsSuccess)
                {
					
                    Device.BeginInvokeOnMainThread(() =>
                    {
						DependencyService.Get<IProgressHUD>().dismiss();

                        headImg.Source = result.Data;
						// Sets HeadImage on the object C.UserInfo returns, then stores that object
						// as JSON under "UserInfo_App".
						UserInfoModel userInfos = C.UserInfo;
						userInfos.HeadImage = result.Data;
						string jsonUserInfos = JsonConvert.SerializeObject(userInfos);
						DependencyService.Get<IStorageService>().Save<string>("UserInfo_App", jsonUserInfos);
                    });
                }
                else
                {
					DependencyService.Get<IProgressHUD>().dismiss();
					DialogManager.Show(result.Message, false);
                }
                entity = null;
            }
            catch (Exception e)
			{
				System.Diagnostics.Debug.WriteLine(e);
                DependencyService.Get<IProgressHUD>().dismiss();
                DialogManager.Show("上传失败", false);
            }
        }

		private void TapAre_Tapped(object sender, EventArgs e)
		{
		}
    }

}
