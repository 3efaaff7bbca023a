/*
 * Shows and submits the user's bank card binding. The constructor builds the input rows, and which
 * labels they get depends on the user's level. Each time the page appears it sends three
 * independent POST requests: saved binding data, bank names and the province/city list. It also
 * checks real-name authentication. Every response handler moves to the main thread; SetData fills
 * the rows and locks or unlocks them by review status, and DealProvincesData builds the province
 * and city lists that the two area pickers read. Only Area-level users can submit; the handler
 * builds a signed request from the rows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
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

using Xamarin.Forms;

namespace DaiLi.Pages
{
    public partial class AddBankCardPage : ContentPage
    {
        /// <summary>
        /// Built by Btn_Clicked from the current inputs just before sending; SetData's parameter of
        /// the same name hides it there.
        /// </summary>
        AgentBankCardModel model;

        /// <summary>
        /// The five rows are created in InitViews and stay null until the constructor has called
        /// it.
        /// </summary>
        AddBankInputView UserName;
        AddBankInputView BankName;
        AddBankInputView cardNo;
        AddBankInputView BankOfDeposit;
        AddBankInputView BankOfAre;
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        List<string> CardList = new List<string>();
        /// <summary>
        /// One entry per top-level region, in the same order as Province, so a province picker
        /// index is also a valid index here.
        /// </summary>
        List<CityProvinceModel> ProvinceList = new List<CityProvinceModel>();
        /// <summary>
        /// Province names bound to the province picker; DealProvincesData clears and refills this
        /// same list instance.
        /// </summary>
        List<string> Province = new List<string>();
         
        public AddBankCardPage()
        {
            // Must run before InitViews, because rootGrid, contentGrid, btn_Stack and title_person
            // come from the XAML it loads.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            rootGrid.BackgroundColor = Color.FromRgb(242, 242, 242);
            InitViews();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning from the authentication page re-sends all
            // three requests and refreshes the rows.
            CheckIsHaveBindingData();
            IsAuthentication();
        }

        void InitViews()
        {
            //自定义导航栏设置
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("银行卡");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);

            topBar.LeftButtonClick += (object sender, EventArgs e) =>
            {
                Navigation.PopAsync();
            };

            // Area users get personal card-holder rows. Every other level gets company rows plus a
            // fixed warning title, and the submit area is hidden.
            if (DefaultConfig.UserInfo.UserLevel == UserLevel.Area)
            {
                //持卡人信息
                UserName = new AddBankInputView("持卡人:", "请输入持卡人", BankInputType.Default);
                contentGrid.Children.Add(UserName, 0, 1);

                //银行卡号
                cardNo = new AddBankInputView("银行卡号:", "请输入银行卡号", BankInputType.Default);
                // Telephone keyboard gives a digit pad for the card number.
                cardNo.input.Keyboard = Keyboard.Telephone;
                contentGrid.Children.Add(cardNo, 0, 2);
            }
            else
            {
                //持卡人信息
                FormattedString FornatTitle = new FormattedString();
                Span span1 = new Span
                {
                    Text = "公司真实信息",
                    ForegroundColor = DefaultConfig.DorberelColor
                };
                Span span2 = new Span
                {
                    Text = "(不可修改，如需修改请联系客服)",
                    ForegroundColor = DefaultConfig.DorberelColor,
                    FontSize = 13
                };
                FornatTitle.Spans.Add(span1);
                FornatTitle.Spans.Add(span2);
                title_person.FormattedText = FornatTitle;

                UserName = new AddBankInputView("公司名称:", "请输入公司名称", BankInputType.Default);
                contentGrid.Children.Add(UserName, 0, 1);

                //银行卡号
                cardNo = new AddBankInputView("公司卡号:", "请输入公司卡号", BankInputType.Default);
                cardNo.input.Keyboard = Keyboard.Telephone;
                contentGrid.Children.Add(cardNo, 0, 2);

                // The submit button is still added below but stays invisible; Btn_Clicked also
                // returns early for these users.
                btn_Stack.IsVisible = false;
            }

            //银行卡名称
            BankName = new AddBankInputView("银行卡名称:", "请输入开户行", BankInputType.ChooseBank);
            contentGrid.Children.Add(BankName, 0, 3);

            //开户行
            BankOfDeposit = new AddBankInputView("开户行:", "请输入开户行", BankInputType.Default);
            contentGrid.Children.Add(BankOfDeposit, 0, 4);

            //选择地区
            BankOfAre = new AddBankInputView("选择地区:", "请输入开户行", BankInputType.Are);
            contentGrid.Children.Add(BankOfAre, 0, 5);

            // Choosing a province fills the city picker with that province's cities; this depends
            // on Province and ProvinceList sharing the same order.
            BankOfAre.SPick.SelectedIndexChanged += (object sender, EventArgs e) =>
            {
                Debug.WriteLine(BankOfAre.SPick.SelectedIndex);
                Device.BeginInvokeOnMainThread(() =>
                {
                    BankOfAre.pickTwo.ItemsSource = ProvinceList[BankOfAre.SPick.SelectedIndex].Citys;
                });
            };
            //按钮
            CustomButton sure = new CustomButton {
                Text = "提 交",
                TextColor = Color.White,
                BackgroundColor = Color.Black,
                HeightRequest = 40,
                WidthRequest = 100
            };
            // The button becomes the first child of btn_Stack; SetData finds it again through
            // Children[0] to relabel it.
            btn_Stack.Children.Add(sure);
            sure.Clicked += Btn_Clicked;
        }

        void Btn_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (DefaultConfig.UserInfo.UserLevel == UserLevel.Area)
                {
                    // All six values are required: three text inputs plus a bank, a province and a
                    // city picked from the lists.
                    if (!string.IsNullOrEmpty(cardNo.input.Text) && !string.IsNullOrEmpty(UserName.input.Text) && !string.IsNullOrEmpty(BankOfDeposit.input.Text)
                        && BankName.picker.SelectedItem != null && BankOfAre.SPick.SelectedItem != null && BankOfAre.pickTwo.SelectedItem != null)
                    {
                        // The card number is sent as typed, while the other values are
                        // URL-encoded; for example a space in the deposit bank name becomes "+".
                        model = new AgentBankCardModel
                        {
                            CardNo = cardNo.input.Text,
                            UserName = WebUtility.UrlEncode(UserName.input.Text),
                            BankName = WebUtility.UrlEncode(BankName.picker.SelectedItem.ToString()),
                            BankOfDeposit = WebUtility.UrlEncode(BankOfDeposit.input.Text),
                            Province = WebUtility.UrlEncode(BankOfAre.SPick.SelectedItem.ToString()),
                            City = WebUtility.UrlEncode(BankOfAre.pickTwo.SelectedItem.ToString()),
                        };
                    }
                    else
                    {
                        DialogManager.Show("有信息未输入！");
                        return;
                    }
                }
                else
                {
                    // Non-Area users leave silently, with no request and no message.
                    return;
                }

                ModelBase<AgentBankCardModel> req = new ModelBase<AgentBankCardModel>();
                req.Data = model;
                // The sign is computed only after Data is assigned to the request.
                req.Sign = req.MakeSign();
                DependencyService.Get<IProgressHUD>().show("", -1);
                HttpRequest.AsyncPost<ModelBase<AgentBankCardModel>, APIResultModel<object>>(APIPath.AgentBankCard, req, result =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (result == null) return;
                        if (result.Code == 0)
                        {
                            // On success the dialog is dismissed and an alert is shown.
                            // ContinueWith may run off the UI thread, so the pop to root is
                            // marshalled back to the main thread.
                            DialogManager.Dismiss();
                            DisplayAlert("提示","提交数据成功，请等待结果！","确定").ContinueWith(t =>{
                                Device.BeginInvokeOnMainThread(()=>{
                                    Navigation.PopToRootAsync();
                                });
                            });
                        }
                        else
                        {
                            DialogManager.Show(result.Message);
                        }
                    });
                },
                obj =>
                {
                    DialogManager.Show(obj.Message);
                },
                obj =>
                {
                    DialogManager.Show("请求失败");
                });
            }
            catch (Exception)
            {
                // Any exception while building or sending the request is swallowed, and the dialog
                // is closed.
                DialogManager.Dismiss();
            }
        }

        /// <summary>
        /// The three requests run independently and their responses can arrive in any order.
        /// SetData and the bank-name and city success paths each dismiss the progress HUD, so the
        /// first of these to arrive closes it.
        /// </summary>
        void CheckIsHaveBindingData()
        {
            //获取银行卡信息
            DependencyService.Get<IProgressHUD>().show("", -1);
            ModelBase<string> req = new ModelBase<string>();
            // The Data string is a fixed literal for each request, and each request is signed the
            // same way as a submission.
            req.Data = "checkBinding";
            req.Sign = req.MakeSign();
            HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<AgentBankCardModel>>(APIPath.AgentBankCardInfo, req, result =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (result == null) return;
                    if (result.Code == 0)
                    {
                        SetData(result.Data);
                    }
                    else
                    {
                        DialogManager.Show(result.Message);
                    }
                });
            },
                obj =>
                {
                    DialogManager.Show(obj.Message);
                },
                obj =>
                {
                    DialogManager.Show("checkBankInfo请求失败");
                });

            //获取银行卡名称
            ModelBase<string> req1 = new ModelBase<string>();
            req1.Data = "GetBankName";
            req1.Sign = req1.MakeSign();
            HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<List<string>>>(APIPath.BankCardName, req1, result =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (result == null) return;
                    if (result.Code == 0)
                    {
                        // An empty list leaves the bank picker's previous items in place.
                        if (result.Data.Count > 0)
                        {
                            BankName.picker.ItemsSource = result.Data;
                        }
                        DependencyService.Get<IProgressHUD>().dismiss();
                    }
                    else
                    {
                        DialogManager.Show(result.Message);
                    }
                });
            },
            obj =>
            {

            },
            obj =>
            {

            });

            //获取省份城市信息 

            ModelBase<string> req2 = new ModelBase<string>();
            req2.Data = "GetBankCity";
            req2.Sign = req2.MakeSign();
            HttpRequest.AsyncPost<ModelBase<string>, APIResultModel<List<BankCardCityResultModel>>>(APIPath.BankCardCity, req2, result =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (result == null) return;
                    if (result.Code == 0)
                    {
                        // The lists must be rebuilt before Province is bound to the picker.
                        DealProvincesData(result.Data);

                        BankOfAre.SPick.ItemsSource = Province;
                        DependencyService.Get<IProgressHUD>().dismiss();
                    }
                    else
                    {
                        DialogManager.Show(result.Message);
                    }
                });
            },
            obj =>
            {

            },
            obj =>
            {

            });
        }

        /// <summary>
        /// Saved bank, province and city are shown only as picker titles; SelectedItem stays unset.
        /// An Area user who resubmits must therefore pick all three again to pass the
        /// required-field check.
        /// </summary>
        void SetData(AgentBankCardModel model)
        {
            DependencyService.Get<IProgressHUD>().dismiss();
            if (!string.IsNullOrEmpty(model.BankName))
            {
                BankName.picker.Title = model.BankName;
            }
            if (!string.IsNullOrEmpty(model.Province))
            {
                BankOfAre.SPick.Title = model.Province;
            }
            if (!string.IsNullOrEmpty(model.City))
            {
                BankOfAre.pickTwo.Title = model.City;
            }

            // Area users see their personal fields; every other level gets the company account and
            // name, always read-only.
            if (DefaultConfig.UserInfo.UserLevel == UserLevel.Area)
            {
                cardNo.input.Text = model.CardNo;
                UserName.input.Text = model.UserName;
                BankOfDeposit.input.Text = model.BankOfDeposit;

                // Rejected: the picker titles go back to placeholders, every row is unlocked, and
                // the button text changes to invite a resubmission.
                if (model.Status == AgentBankCardStatus.Reject)
                {
                    title_person.Text = "持卡人信息(审核被拒)";

                    //重置
                    BankName.picker.Title = "银行卡";
                    BankOfAre.SPick.Title = "省";
                    BankOfAre.pickTwo.Title = "市";


                    cardNo.IsEnabled = UserName.IsEnabled = BankName.IsEnabled = BankOfDeposit.IsEnabled = BankName.IsEnabled = BankOfAre.IsEnabled = true;

                    var button = btn_Stack.Children[0] as CustomButton;
                    button.Text = "重新提交";
                }
                else if (model.Status == AgentBankCardStatus.Success)
                {
                    title_person.Text = "持卡人信息(审核通过)";
                    cardNo.IsEnabled = UserName.IsEnabled = BankName.IsEnabled = BankOfDeposit.IsEnabled = BankName.IsEnabled = BankOfAre.IsEnabled = false;

                    // On Android the rows also get SetEnabled(false) in addition to IsEnabled.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        cardNo.SetEnabled(false);
                        UserName.SetEnabled(false);
                        BankName.SetEnabled(false);
                        BankOfDeposit.SetEnabled(false);
                        BankName.SetEnabled(false);
                        BankOfAre.SetEnabled(false);
                    }
                    btn_Stack.IsVisible = false;
                }
                else if (model.Status == AgentBankCardStatus.None)
                {
                    // No review status yet: if a holder name is already stored, only the name and
                    // card number are locked and the rest stay editable.
                    if (!string.IsNullOrEmpty(model.UserName))
                    {
                        title_person.Text = "持卡人信息";
                        UserName.IsEnabled = false;
                        cardNo.IsEnabled = false;
                    }
                }
                else if (model.Status == AgentBankCardStatus.Submit)
                {
                    // Under review: everything is locked and the submit area is hidden, the same
                    // as the approved state.
                    title_person.Text = "持卡人信息(审核中)";
                    cardNo.IsEnabled = UserName.IsEnabled = BankName.IsEnabled = BankOfDeposit.IsEnabled = BankName.IsEnabled = BankOfAre.IsEnabled = false;
                    btn_Stack.IsVisible = false;

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        cardNo.SetEnabled(false);
                        UserName.SetEnabled(false);
                        BankName.SetEnabled(false);
                        BankOfDeposit.SetEnabled(false);
                        BankName.SetEnabled(false);
                        BankOfAre.SetEnabled(false);
                    }
                }
            }
            else
            {
                btn_Stack.IsVisible = false;
                cardNo.IsEnabled = UserName.IsEnabled = BankName.IsEnabled = BankOfDeposit.IsEnabled = BankName.IsEnabled = BankOfAre.IsEnabled = false;
                cardNo.input.Text = model.CompanyAccount;
                UserName.input.Text = model.CompanyName;
                BankOfDeposit.input.Text = model.BankOfDeposit;
            }

        }

        /// <summary>
        /// Two passes. The first collects entries whose FatherId is Guid.Empty as provinces. The
        /// second gives each province the names of all entries whose FatherId equals its Id.
        /// Example: A(Id=1, FatherId empty) and B(FatherId=1) give ProvinceList [A with Citys
        /// ["B"]] and Province ["A"]. Entries whose parent is not a province are dropped.
        /// </summary>
        void DealProvincesData(List<BankCardCityResultModel> lists)
        {
            // Clearing first keeps a repeat response from duplicating provinces.
            ProvinceList.Clear();
            Province.Clear();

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

            foreach (var model in ProvinceList)
            {
                foreach (var bankCardCityResult in lists)
                {
                    if (model.model.Id == bankCardCityResult.FatherId)
                    {
                        model.Citys.Add(bankCardCityResult.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the city list of the first province whose name matches exactly. With no match it
        /// returns a new empty list. A match returns the very list held in ProvinceList, so
        /// changing the result changes the stored cities.
        /// </summary>
        List<string> FindProvincesIndex(string name)
        {
            List<string> ProcitysArray = new List<string>();
            foreach (var model in ProvinceList)
            {
                if (model.Province == name)
                {
                    ProcitysArray = model.Citys;
                    break;
                }
            }
            return ProcitysArray;
        }

        void IsAuthentication()
        {
            // Director and BonusDirector levels skip the check entirely.
            if (DefaultConfig.UserInfo.UserLevel == UserLevel.BonusDirector || DefaultConfig.UserInfo.UserLevel == UserLevel.Director)
            {

            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (!DefaultConfig.UserInfo.IsAuthenticate)
                    {
                        // Because this runs on every appearance, an unauthenticated user is asked
                        // again each time the page is shown.
                        DisplayAlert("提示", "需要先进行实名认证！", "确定", "取消").ContinueWith(t =>
                                        {
                                            // t.Result is true when the confirm button rather than
                                            // cancel was pressed; only then is the authentication
                                            // page pushed, back on the main thread.
                                            if (t.Result)
                                            {
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Navigation.PushAsync(new Authentication.AuthenticationPage());
                                                });
                                            }
                                        });
                    }
                });
            }
        }
    }
}
