/*
 * Collects three identity-card photos (front, back and a photo of the person) and submits them for
 * review. On construction the page asks the server for any earlier submission. Depending on its
 * status, it shows the stored images, relabels the page, and either attaches the views' UpEvent
 * handlers so photos can be picked or switches the button into a plain close mode. Tapping a view
 * records it in tmpUpLoad and opens a camera/album chooser. The picked image is uploaded as
 * Base64, and the returned value is stored in the matching IdData field. Confirm_Clicked then
 * checks that all three fields are set and sends IdData to IdentityCardImgAdd.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DaiLi.Control;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Pages.PopUpPage;
using DaiLi.Utils;
using DaiLi.Views;
using Framework.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace DaiLi.Pages.Authentication
{
    public partial class IdVerificationPage : ContentPage
    {
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        /// <summary>
        /// Holds the values returned by the image upload for each of the three photos. CardFront,
        /// CardBack and CardBody must all be non-empty before Confirm_Clicked submits it.
        /// </summary>
        IDCardAuthModel IdData = new IDCardAuthModel();

        /// <summary>
        /// Each view is tagged with a type (Font, Back, RealFont). The upload code reads that type
        /// to decide which IdData field and preview receives the result.
        /// </summary>
        AuthenticationView view1;
        AuthenticationView view2;
        AuthenticationView view3;

        /// <summary>
        /// Its Text doubles as a mode flag. "确 定" makes a click just close the page, and any other
        /// text makes it validate and submit.
        /// </summary>
        Framework.Controls.CustomButton Confirm;

        /// <summary>
        /// The view whose UpEvent fired most recently. It is read only after the upload finishes,
        /// so if a second view is tapped before then, the first result is applied to the second
        /// view.
        /// </summary>
        AuthenticationView tmpUpLoad = null;

        public IdVerificationPage()
        {
            this.InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            InitViews();

            // Called after InitViews because the status callback writes into view1, view2, view3,
            // up_lab and Confirm, which must already exist.
            CheckCardID();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void InitViews()
        {
            tobLan.BackgroundColor = Color.FromRgb(242, 242, 242);
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("上传身份证");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.LeftButtonClick += (sender, e) =>
            {
                Navigation.PopAsync();
            };

            // The three views go into rows 0, 1 and 2 of contentGrid in the order front, back,
            // person.
            var vm1 = new AuthenticationViewModel
            {
                img = "sfz_1",
                imgUp = "sfz_up_1",
                content1 = "身份证所有信息要涵盖清晰",
                content2 = "身份证正面面需清晰拍摄公民身份证号码",
            };
            view1 = new AuthenticationView(vm1);
            view1.type = AuthenticationSelectedType.Font;
            contentGrid.Children.Add(view1, 0, 0);

            var vm2 = new AuthenticationViewModel
            {
                img = "sfz_2",
                imgUp = "sfz_up_2",
                content1 = "身份证有效期需要一个月以上",
                content2 = "身份证背面面需清晰拍摄有效期限位置",
            };
            view2 = new AuthenticationView(vm2);
            view2.type = AuthenticationSelectedType.Back;
            contentGrid.Children.Add(view2, 0, 1);

            var vm3 = new AuthenticationViewModel
            {
                img = "sfz_3",
                imgUp = "sfz_up_3",
                content1 = "拍摄清晰的本人身份正面照",
                content2 = "请确保上传的身份证与填写的身份证信息一致",
            };
            view3 = new AuthenticationView(vm3);
            view3.type = AuthenticationSelectedType.RealFont;
            contentGrid.Children.Add(view3, 0, 2);

            SubmitBtn();
        }

        void SubmitBtn()
        {

            Confirm = new Framework.Controls.CustomButton()
            {
                WidthRequest = Config.DefaultConfig.ScreenWidth,
                HeightRequest = 45,
                Text = "提交审核",
                BorderRadius = 0,
                TextColor = Color.White,
                BackgroundColor = Color.Black,
            };
            btnStack.Children.Add(Confirm);
            Confirm.Clicked += Confirm_Clicked;
        }
        /// <summary>
        /// Queries the status of any earlier submission with an empty-string payload signed like
        /// every other request. Only the Fail status and statuses other than Success, Fail and
        /// Submit attach the UpEvent handlers. With Success, Submit or a null Data, tapping the
        /// views does nothing. Because this runs once per page, each handler is attached at most
        /// once.
        /// </summary>
        void CheckCardID()
        {
            var check = new ModelBase<string>();
            check.Data = "";
            check.Sign = check.MakeSign();
            DependencyService.Get<Framework.Services.IProgressHUD>().show("", -1);
            APIPathTwo.IdentityCardImgChecked.AsyncPost<ModelBase<string>, APIResult<IDCardAuthModel>>(check,
                                                                            (result) =>
                                                                            {
                                                                                Device.BeginInvokeOnMainThread(() =>
                                                                                {
                                                                                    if (result.Code == 0)
                                                                                    {
                                                                                        DialogManager.Dismiss();
                                                                                        if (result.Data != null)
                                                                                        {
                                                                                            // Success and Submit both show the stored images and
                                                                                            // set the button to "确 定", so Confirm_Clicked only
                                                                                            // pops the page. Fail shows the images but keeps the
                                                                                            // submit text and enables re-uploading.
                                                                                            if (result.Data.Status == Enum.IdentityCardImgStatus.Success)
                                                                                            {
                                                                                                view1.upImg.Source = result.Data.CardFront;
                                                                                                view2.upImg.Source = result.Data.CardBack;
                                                                                                view3.upImg.Source = result.Data.CardBody;
                                                                                                up_lab.Text = "上传身份证(审核通过)";
                                                                                                Confirm.Text = "确 定";
                                                                                            }
                                                                                            else if (result.Data.Status == Enum.IdentityCardImgStatus.Fail)
                                                                                            {
                                                                                                view1.upImg.Source = result.Data.CardFront;
                                                                                                view2.upImg.Source = result.Data.CardBack;
                                                                                                view3.upImg.Source = result.Data.CardBody;
                                                                                                up_lab.Text = "上传身份证(审核没通过)";

                                                                                                view1.UpEvent += View_UpEvent;
                                                                                                view2.UpEvent += View_UpEvent;
                                                                                                view3.UpEvent += View_UpEvent;
                                                                                            }
                                                                                            else if (result.Data.Status == Enum.IdentityCardImgStatus.Submit)
                                                                                            {
                                                                                                view1.upImg.Source = result.Data.CardFront;
                                                                                                view2.upImg.Source = result.Data.CardBack;
                                                                                                view3.upImg.Source = result.Data.CardBody;
                                                                                                up_lab.Text = "上传身份证(等待审核)";
                                                                                                Confirm.Text = "确 定";
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                view1.UpEvent += View_UpEvent;
                                                                                                view2.UpEvent += View_UpEvent;
                                                                                                view3.UpEvent += View_UpEvent;
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // A non-zero Code shows the server message. The
                                                                                        // other two callbacks show the Message of the object
                                                                                        // they receive.
                                                                                        DialogManager.Show(result.Message, false);
                                                                                    }

                                                                                });
                                                                            },
                                                                            (obj) =>
                                                                            {
                                                                                DialogManager.Show(obj.Message, false);
                                                                            },
                                                                            (obj) =>
                                                                            {
                                                                                DialogManager.Show(obj.Message, false);
                                                                            }
                                                                            );
        }
        void Confirm_Clicked(object sender, EventArgs e)
        {
            var btn = sender as Framework.Controls.CustomButton;
            // The comparison depends on the exact text, including the space between the two
            // characters, that CheckCardID assigns for the Success and Submit statuses.
            if (btn.Text == "确 定")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Navigation.PopAsync();
                });
            }
            else
            {
                // Checks run in the order front, back, person. Only the first missing photo is
                // reported before returning.
                if (string.IsNullOrEmpty(IdData.CardFront))
                {
                    DialogManager.Show("未选择身份证正面照", false);
                    return;
                }
                if (string.IsNullOrEmpty(IdData.CardBack))
                {
                    DialogManager.Show("未选择身份证背面照", false);
                    return;
                }
                if (string.IsNullOrEmpty(IdData.CardBody))
                {
                    DialogManager.Show("未选择全身照", false);
                    return;
                }
                var uploadD = new ModelBase<IDCardAuthModel>();
                uploadD.Data = IdData;
                // The signature is made after Data is assigned, so it covers the three image
                // values.
                uploadD.Sign = uploadD.MakeSign();
                DependencyService.Get<Framework.Services.IProgressHUD>().show("", -1);
                APIPathTwo.IdentityCardImgAdd.AsyncPost<ModelBase<IDCardAuthModel>, APIResult<bool>>(uploadD,
                                                                                (result) =>
                                                                                {
                                                                                    Device.BeginInvokeOnMainThread(() =>
                                                                                    {
                                                                                        if (result.Code == 0)
                                                                                        {
                                                                                            DialogManager.Dismiss();
                                                                                            // ContinueWith may run off the UI thread, so the pop
                                                                                            // is posted back to the main thread. The page closes
                                                                                            // only after the user dismisses the alert.
                                                                                            this.DisplayAlert("提示", "提交数据成功，请等待结果！", "确定").ContinueWith((arg) =>
                                                                                            {
                                                                                                Device.BeginInvokeOnMainThread(() =>
                                                                                                {
                                                                                                    Navigation.PopAsync();
                                                                                                });
                                                                                            });
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            DialogManager.Show(result.Message, false);
                                                                                        }
                                                                                    });

                                                                                },
                                                                                (obj) =>
                                                                                {
                                                                                    DialogManager.Show(obj.Message, false);
                                                                                },
                                                                                (obj) =>
                                                                                {
                                                                                    // The third callback shows a fixed failure text
                                                                                    // instead of the object's message.
                                                                                    DialogManager.Show("提交失败", false);
                                                                                }
                                                                                );
            }
        }

        void View_UpEvent(object sender, EventArgs e)
        {
            // Remembered here because the picker and upload finish later, and the upload code
            // reads tmpUpLoad's type to route the result.
            tmpUpLoad = sender as AuthenticationView;
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the platform action sheet is used. Its result is read inside
                // ContinueWith, where the task has already completed, and the picking is posted
                // back to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var sheet = this.DisplayActionSheet("上传身份证", "取消", "相册", "相机");
                    sheet.ContinueWith((obj) =>
                    {
                        System.Diagnostics.Debug.WriteLine(sheet.Result);
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var mediaPicker = DependencyService.Get<IMediaPickerService>();
                            MediaPickerFile mediaFile = null;
                            // Choosing the cancel button, or an option the device does not
                            // support, leaves mediaFile null. UpLoadImageIOS then returns without
                            // doing anything.
                            if (sheet.Result == "相册")
                            {
                                if (mediaPicker.IsPhotosSupported)
                                {
                                    mediaFile = await mediaPicker.SelectPhotoAsync(false, 50);
                                }
                            }
                            else if (sheet.Result == "相机")
                            {
                                if (mediaPicker.IsCameraAvailable)
                                {
                                    mediaFile = await mediaPicker.TakePhotoAsync(MediaPickerCameraOption.Front, false, 50);
                                }
                            }
                            UpLoadImageIOS(mediaFile);
                        });
                    });
                });
            }
            else
            {
                // On other platforms a popup page lists the options. A fresh popup and a fresh
                // SelectItem handler are created on every tap. Selecting "取消" matches neither
                // branch, so nothing is uploaded.
                var Datas = new List<string>
                {
                    "相机","相册","取消"
                };
                var pop = new ActionSheetPage(Datas);
                Navigation.PushPopupAsync(pop);
                pop.SelectItem += async (model, ev) =>
                {
                    var selected = model as SelectedModel;
                    System.Diagnostics.Debug.WriteLine(selected.Name + "  " + selected.SelectIndex);
                    var mediaPicker = DependencyService.Get<IMediaPickerService>();
                    MediaPickerFile mediaFile = null;
                    if (selected.Name == "相册")
                    {
                        if (mediaPicker.IsPhotosSupported)
                        {
                            mediaFile = await mediaPicker.SelectPhotoAsync(false, 50);
                        }
                    }
                    else if (selected.Name == "相机")
                    {
                        if (mediaPicker.IsCameraAvailable)
                        {
                            mediaFile = await mediaPicker.TakePhotoAsync(MediaPickerCameraOption.Front, false, 50);
                        }
                    }
                    UpLoadImage(mediaFile);
                };


            }
        }

        /// <summary>
        /// Uploads the picked image as a Base64 field and, on success, routes the returned value by
        /// tmpUpLoad's type. The preview shows the local mediaFile.Source, while IdData stores the
        /// server's result.Data, which is what the final submission sends.
        /// </summary>
        async void UpLoadImageIOS(MediaPickerFile mediaFile)
        {
            if (mediaFile == null) return;

            var entity = new
            {
                Base64 = mediaFile.Base64Image,
            };
            try
            {
                DependencyService.Get<Framework.Services.IProgressHUD>().show("", -1);
                // The HTTP Post returns its result directly, so it is wrapped in Task.Run to keep
                // the request off the UI thread while awaiting.
                UpLoadImageResultModel result = await Task.Run(() =>
                                                              {
                                                                  return new
                                                                  HttpRequest().Post
                                                                               <object, UpLoadImageResultModel>
                                                                               (APIPath.Root + "UploadImage/Index.aspx", entity);
                                                              });
                if (result.IsSuccess)
                {
                    // View and IdData updates are posted to the main thread, and both the dialog
                    // manager and the progress HUD are dismissed there.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DialogManager.Dismiss();
                        DependencyService.Get<Framework.Services.IProgressHUD>().dismiss();
                        // A type matching none of the three cases leaves the views and IdData
                        // untouched.
                        if (tmpUpLoad.type == AuthenticationSelectedType.Font)
                        {
                            tmpUpLoad.upImg.Source = mediaFile.Source;
                            IdData.CardFront = result.Data;
                        }
                        else if (tmpUpLoad.type == AuthenticationSelectedType.Back)
                        {
                            tmpUpLoad.upImg.Source = mediaFile.Source;
                            IdData.CardBack = result.Data;
                        }
                        else if (tmpUpLoad.type == AuthenticationSelectedType.RealFont)
                        {
                            tmpUpLoad.upImg.Source = mediaFile.Source;
                            IdData.CardBody = result.Data;
                        }
                    });
                }
                else
                {
                    DialogManager.Show(result.Message, false);
                }
                entity = null;
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
                DependencyService.Get<Framework.Services.IProgressHUD>().dismiss();
                DialogManager.Show("上传失败", false);
            }
        }

        /// <summary>
        /// Performs the same upload and routing as UpLoadImageIOS for the popup path. After the
        /// await it updates the views directly, without posting to the main thread, and it
        /// dismisses only the progress HUD.
        /// </summary>
        async void UpLoadImage(MediaPickerFile mediaFile)
        {
            if (mediaFile == null) return;

            var entity = new
            {
                Base64 = mediaFile.Base64Image,
            };
            try
            {
                DependencyService.Get<Framework.Services.IProgressHUD>().show("", -1);
                var result = await Task.Run(() => new HttpRequest().Post<object, UpLoadImageResultModel>(APIPath.Root + "UploadImage/Index.aspx", entity));
                if (result.IsSuccess)
                {
                    DependencyService.Get<Framework.Services.IProgressHUD>().dismiss();

                    // The type of the remembered view selects the IdData field. For example, a
                    // Back view stores result.Data in CardBack and shows the local image in that
                    // view.
                    if (tmpUpLoad.type == AuthenticationSelectedType.Font)
                    {
                        tmpUpLoad.upImg.Source = mediaFile.Source;
                        IdData.CardFront = result.Data;
                    }
                    else if (tmpUpLoad.type == AuthenticationSelectedType.Back)
                    {
                        tmpUpLoad.upImg.Source = mediaFile.Source;
                        IdData.CardBack = result.Data;
                    }
                    else if (tmpUpLoad.type == AuthenticationSelectedType.RealFont)
                    {
                        tmpUpLoad.upImg.Source = mediaFile.Source;
                        IdData.CardBody = result.Data;
                    }
                }
                else
                {
                    DialogManager.Show(result.Message, false);
                }
                entity = null;
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e);
                DependencyService.Get<Framework.Services.IProgressHUD>().dismiss();
                DialogManager.Show("上传失败", false);
            }
        }
    }
}
