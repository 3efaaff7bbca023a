/*
 * Runs a real-name verification form: a column of input rows collects name, ID number, bank card,
 * bank, bank province and city, phone and a captcha code, then submits them as one signed request.
 * Each time the page appears it requests a fresh captcha image, the bank name list and the flat
 * region list; the region list is split into provinces and cities before it is handed to the city
 * picker row. Submitting checks the fields in a fixed order, asks the user to confirm, posts the
 * data, and opens a success or failure result page depending on the reply.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using DaiLi.Config;
using DaiLi.Control;
using DaiLi.Enum;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using DaiLi.Views;
using Framework.Controls;
using Framework.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DaiLi.Pages.Authentication
{
    public partial class AuthenticationPage : ContentPage
    {
        /// <summary>
        /// The input rows are created once in InitViews and read later by Confirm_Clicked and
        /// UpLoadData, so they stay null until the constructor has run InitViews.
        /// </summary>
        LoginInputEntry phone;
        LoginInputEntry name;
        LoginInputEntry cardNo;
        LoginInputEntry bankNo;
        LoginInputEntry vCode;
        LoginInputEntry bankName;
        LoginInputEntry bankCity;

       /// <summary>
       /// The title given here is replaced by SetTitle in InitViews; the right button of this bar
       /// opens the records page.
       /// </summary>
       DefaultNavigatioinBar topBar = new DefaultNavigatioinBar("认证记录", 40);
        public AuthenticationPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // InitializeComponent has to run before InitViews, because InitViews adds children to
            // rootGrid, InputStack and btnStack, which it creates.
            InitializeComponent();
            InitViews();
            
            
        }
        protected override void OnAppearing()
        {
           
            base.OnAppearing();
            // These three requests are started one after another without waiting for each other,
            // so a fresh captcha image and fresh lists are fetched on every return to this page.
            GetVerifyCodeAsync();
            CheckAuthenInfo();
            GetBankCardInfo();
           

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Only the five free-text rows are cleared here; the selections held by bankName and
            // bankCity are left as they are.
            name.input.Text = "";
            phone.input.Text = "";
            cardNo.input.Text = "";
            bankNo.input.Text = "";
            vCode.input.Text = "";
           
        }


        /// <summary>
        /// Province holds the province names in the same order as the entries of ProvinceList;
        /// DealProvincesData rebuilds both lists together.
        /// </summary>
        List<CityProvinceModel> ProvinceList=new List<CityProvinceModel>();
        List<string> Province = new List<string>();
       
        private void InitViews()
        {
           
          
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("实名认证");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.LeftButtonClick += delegate {
                Navigation.PopAsync();
            };
            topBar.RightButtonClick += delegate {
                Navigation.PushAsync(new AuthonRecordsPage());
            };

            // Rows are 100 narrower than the screen, so a 375-wide screen gives 275; rows are 43
            // high on Android and 40 on other platforms.
            double w = DefaultConfig.ScreenWidth - 100;
            double h = 40;

            if (Device.RuntimePlatform == Device.Android)
            {
                h = 43;
            }
          
            // 姓名
            name = new LoginInputEntry(w, h, InputType.Nomal, "auth_name", "请输入真实姓名");
            name.input.Keyboard = Keyboard.Chat;
            InputStack.Children.Add(name);

            //身份证
            cardNo = new LoginInputEntry(w, h, InputType.Nomal, "auth_idNo", "请输入身份证号");
            cardNo.input.Keyboard = Keyboard.Default;

            InputStack.Children.Add(cardNo);

            //银行卡

            bankNo = new LoginInputEntry(w, h, InputType.Nomal, "auth_cardNo", "请输入银行卡卡号");
            bankNo.input.Keyboard = Keyboard.Telephone;
            InputStack.Children.Add(bankNo);
            // 开户行
            bankName = new LoginInputEntry(w, h, InputType.BankName, "auth_bankName", "请选择银行卡");

            InputStack.Children.Add(bankName);
            //开户行地址
            bankCity = new LoginInputEntry(w, h, InputType.BankCardCity, "auth_address", "");
            InputStack.Children.Add(bankCity);
           
            //手机号
            phone = new LoginInputEntry(w, h, InputType.Nomal, "auth_mobile", "请输入银行卡预留手机号码");
            phone.input.Keyboard = Keyboard.Telephone;
            InputStack.Children.Add(phone);
            //验证码
            vCode = new LoginInputEntry(w, h, InputType.VCode, "auth_vcode", "请输入验证码");

            vCode.input.Keyboard = Keyboard.Default;
            InputStack.Children.Add(vCode);
            // Tapping the captcha image requests a new image with the same identifier.
            vCode.TapVCode += delegate
            {
                GetVerifyCodeAsync();
            };
           
            ConfirmBtn();
            if (DefaultConfig.IsIphoneXDevice)
            {
                // On iPhone X devices a transparent 30-high label fills row 6 of the bottom grid
                // as extra space below the button.
                bottomGrid.Children.Add(new Label() { HeightRequest = 30, BackgroundColor = Color.Transparent },0,6);
               
            }
            

        }


        void ConfirmBtn()
        {
            // The button is half the row width, so a 375-wide screen gives (375 - 100) / 2 =
            // 137.5.
            CustomButton btn1 = new CustomButton
            {
                Text = "提 交",
                WidthRequest = (DefaultConfig.ScreenWidth - 100) / 2,
                HeightRequest = 45,
                BorderRadius = 0,

                TextColor = Color.White,
                BackgroundColor = Color.Black
            };
           
            btnStack.Children.Add(btn1);
            btn1.Clicked += Confirm_Clicked;
        }

      
        void Confirm_Clicked(object sender, EventArgs e)
        {
            // The checks stop at the first empty field, so the user sees one message at a time.
            // Bank, province and city are read from the picker rows instead of input.Text.
            if (string.IsNullOrEmpty(name.input.Text))
            {
                DialogManager.Show("请输入姓名", false);
                return;
            }
            if (string.IsNullOrEmpty(cardNo.input.Text))
            {
                DialogManager.Show("请输入身份证号", false);
                return;
            }
            if (string.IsNullOrEmpty(bankNo.input.Text))
            {
                DialogManager.Show("请输入银行卡号",false);
                return;
            }
            if (string.IsNullOrEmpty(bankName.BankName()))
            {
                DialogManager.Show("请选择开户行", false);
                return;
            }

            if (string.IsNullOrEmpty(bankCity.ProvinceName()))
            {
                DialogManager.Show("请选择开户行省份", false);
                return;
            }
            if (string.IsNullOrEmpty(bankCity.CityName())) {
                DialogManager.Show("请选择开户行市", false);
                return;
            }
          
           


            if (string.IsNullOrEmpty(phone.input.Text))
            {
                DialogManager.Show("请输入手机号", false);
                return;
            }
            if (string.IsNullOrEmpty(vCode.input.Text))
            {
                DialogManager.Show("请输入验证码", false);
                return;
            }
          

           

        
          
            // The continuation of DisplayAlert is not guaranteed to run on the UI thread, so
            // UpLoadData, which reads the entry texts, is posted back to it. arg.Result is true
            // only when the confirm button was chosen.
            Device.BeginInvokeOnMainThread(() =>
            {
               
                DisplayAlert("提示", "请仔细阅读底下的认证说明。\n认证成功会扣除2元手续费！\n是否进行认证？", "确定","取消")
                    .ContinueWith(arg => {
                        if (arg.Result)
                        {
						Debug.WriteLine(arg.Result);

                        Device.BeginInvokeOnMainThread(UpLoadData);
                        }
                    });
            });
           
   
        }
        void UpLoadData()
        {          //data  urlencode

            
           // RealName, BankName, Province and City are URL-encoded, while the ID number, card
           // number, mobile and code are sent as typed. CodeId uses the same
           // DefaultConfig.Identify that GetVerifyCodeAsync sends, which pairs the typed code with
           // the image that was shown.
           var model=new ModelBase<RealNameAuthModel>()
            {
                Data = new RealNameAuthModel()
                {
                    RealName = WebUtility.UrlEncode(name.input.Text),
                    IdentityNo = cardNo.input.Text,
                    BankNo = bankNo.input.Text,
                    Mobile = phone.input.Text,
                    Code = vCode.input.Text,
                    CodeId = DefaultConfig.Identify,
                    BankName = WebUtility.UrlEncode(bankName.BankName()),
                    Province = WebUtility.UrlEncode(bankCity.ProvinceName()),
                    City = WebUtility.UrlEncode(bankCity.CityName()),
                }
                
            };
            // The signature is taken once Data is fully filled in, so any new field has to be set
            // on Data before this line.
            model.Sign = model.MakeSign();
            Device.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<IProgressHUD>().show("认证中...", -1f);

            });


			// In the reply handler, a null result ends with no message. Code 0 with Success marks
			// the stored user as verified and opens a success page. Code 0 with any other
			// VerificationType shows the server message and opens a failure page. A non-zero code
			// shows only the message. Both error callbacks show the same failure text.
			HttpRequest.AsyncPost<ModelBase<RealNameAuthModel>, APIResult<VerificationType>>(
				APIPathTwo.RealNameAuth,
				model,
				result =>
				{
					DialogManager.Dismiss();
					if (result == null) return;
					Device.BeginInvokeOnMainThread(() =>
					{
						if (result.Code == 0)
						{
							
							if (result.Data == VerificationType.Success)
							{
								DialogManager.Show("认证成功", true);
								// The IsAuthenticate flag is set on the object taken from
								// DefaultConfig.UserInfo, and that object is saved as JSON under
								// "UserInfo_App".
								UserInfoModel info = DefaultConfig.UserInfo;
								info.IsAuthenticate = true;
								string info_String = JsonConvert.SerializeObject(info);
								DependencyService.Get<IStorageService>().Save("UserInfo_App", info_String);
								Device.BeginInvokeOnMainThread(() =>
								{


									Navigation.PushAsync(new AuthenResultPage(true,"认证成功"));

								});
							}
							else
							{
								
                                DialogManager.Show(result.Message, false); 
                            Device.BeginInvokeOnMainThread(() =>
                            {

                                
                                Navigation.PushAsync(new AuthenResultPage(false, result.Message));

                            });
								
							}

						}
						else
							DialogManager.Show(result.Message, false);

					});
				},
				obj =>
				{

					DialogManager.Show("认证失败", false);

				},
				obj =>
				{

					DialogManager.Show("认证失败", false);
				}
			);
			
           
       }

        void GetVerifyCodeAsync()
        {
            // The request carries only the device identifier; the reply's Data is a base64 string
            // with the image bytes.
            var model = new VCodeModel()
            {
                Data = DefaultConfig.Identify
            };
			model.Sign = model.MakeSign();

			HttpRequest.AsyncPost<VCodeModel, BaseAPIResultModel>(
				APIPathTwo.VCode,
				model,
				result =>
				{
					Debug.WriteLine(result?.Data);
					if (result == null) return;

					Debug.WriteLine(result.Data);
					Device.BeginInvokeOnMainThread(() =>
					{
						// The stream factory decodes the base64 again each time the image source
						// asks for a stream. Text that is not valid base64 makes
						// Convert.FromBase64String throw FormatException.
						this.vCode.codeImage.Source = ImageSource.FromStream(() =>
									  new MemoryStream(Convert.FromBase64String(result.Data)));
					});
						


				},
				obj =>
				{
					DialogManager.Show(obj.Message, false);
				},
				obj =>
				{
					DialogManager.Show("获取验证码失败", false);
				});
        }
		void CheckAuthenInfo()
		{
		}

        private void GetBankCardInfo()
        {
           
            #region bankname

			// The reply is a list of bank names; it is passed to the bank picker only when it has
			// at least one entry. Both error callbacks are empty, so a failed request shows
			// nothing.
			ModelBase<string> model = new ModelBase<string>();
			model.Data = "GetBankName";

            model.Sign = model.MakeSign();
			HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<List<string>>>(

				APIPath.BankCardName,
				model,
				result =>
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						// The null check sits inside the main-thread block, so even a null reply
						// is posted to the UI thread before it is dropped.
						if (result == null) return;

						if (result.Code == 0)
						{
							if (result.Data.Count > 0)
							{
                               bankName.SetBankCardInfo(result.Data);



							}
							DependencyService.Get<IProgressHUD>().dismiss();
						}
						else
						{
							DialogManager.Show(result.Message, false);
						}
					});




				}, e =>
				{

				}, e =>
				{

				}



			);

			#endregion

            #region citys
            // The region reply is one flat list of provinces and cities, told apart only by
            // FatherId.
            ModelBase<string> model2 = new ModelBase<string>();
            model2.Data = "GetBankCity";

            model2.Sign = model2.MakeSign();
            HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<List<BankCardCityResultModel>>>(

                APIPath.BankCardCity,
                model2,
                result =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (result == null) return;

                        if (result.Code == 0)
                        {
                           DealProvincesData(result.Data);
                            // The two lists passed to the city row are the same instances that
                            // later calls to DealProvincesData clear and refill.
                            bankCity.SetProvinces(Province,ProvinceList);
                           




                            DependencyService.Get<IProgressHUD>().dismiss();
                        }
                        else
                        {
                            DialogManager.Show(result.Message, false);
                        }
                    });




                }, e =>
                {

                }, e =>
                {

                }



            );

			#endregion
		}
        /// <summary>
        /// The first pass takes each entry whose FatherId is Guid.Empty as a province; the second
        /// pass attaches every entry whose FatherId equals that province's Id as one of its cities.
        /// For example, A (Id X, FatherId empty) and B (FatherId X) give province A with cities
        /// [B]. Only two levels are built, and entries whose parent is a city are dropped.
        /// </summary>
        void DealProvincesData(List<BankCardCityResultModel> lists)
        {
            // Clearing first keeps repeated page appearances from adding the same provinces again.
            ProvinceList.Clear();
            Province.Clear();

            //先取出所有省级:父Id为Guid.Empty

            foreach (var item in lists)
            {
                if (item.FatherId == Guid.Empty)
                {
                    CityProvinceModel model = new CityProvinceModel();
                    model.Province = item.Name;
                    model.model = item;
                    ProvinceList.Add(model);

                    Province.Add(item.Name);
                }
               
            }
            foreach (var item in ProvinceList)
            {


                foreach (var city in lists)
                {
                    
                    if (item.model.Id == city.FatherId)
                    {
                        
                        item.Citys.Add(city.Name);

                    }
                }
            }
           
          

        }

        /// <summary>
        /// Returns the Citys list of the first province whose name matches exactly, or a new empty
        /// list if none matches. The list returned is the one held in ProvinceList, not a copy.
        /// </summary>
        List<string> FindProvincesIndex(string name)
        {
            List<string> Citys = new List<string>();
            foreach (var item in ProvinceList)
            {
                if (item.Province == name)
                {
                    Citys = item.Citys;

                    break;
                }
            }
            return Citys;
        }
    }
}
