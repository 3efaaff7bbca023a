/*
 * Shows a contract-signing web page under a black navigation bar: InitViews puts the bar in grid
 * row 0 and a FormsWebView loading webUrl in row 1. Load progress is only written to debug output.
 */
using System;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Framework.WebView;
using DaiLi.Model;
using System.Diagnostics;
using DaiLi.Utils;
using DaiLi.Control;
using Plugin.Connectivity;
using Framework.Services;
using  Framework.Controls;

namespace DaiLi.Pages.SignContract
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignContractPage : ContentPage
    {
        string webUrl = "https://contract-qa.gongmall.com/url_contract.html?companyId=YOUR_COMPANY_ID&data=YOUR_CONTRACT_DATA";
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        public SignContractPage()
        {
            InitializeComponent();
            InitViews();
        }

        void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("签约");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);
            topBar.LeftButtonClick += (object sender, EventArgs e) =>
            {
                // Uses PopAsync on every platform, so the page must be pushed onto the navigation
                // stack rather than shown modally.
                Navigation.PopAsync();

            };

            FormsWebView webView = new FormsWebView();
            webView.ContentType = WebViewContentType.URL;
            webView.Uri = webUrl;

            webView.loadProgess += (obj) =>
            {
                Debug.WriteLine(obj);
            };
            rootGrid.Children.Add(webView, 0, 1);

        }
    }
}
