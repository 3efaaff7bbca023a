/*
 * Shows a list of countries or regions with their phone area codes, fetched from the server each
 * time the page appears, and reports the tapped entry to a subscriber. Each appearance posts a
 * signed request, then on the main thread clears the list and adds one row per returned
 * PhoneAreModel. Tapping a row raises Selected with that model as the sender and then closes the
 * page. The page pops itself from the navigation stack or the modal stack, depending on how it was
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using DaiLi.Control;
using DaiLi.Extensions;
using DaiLi.Model;
using DaiLi.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DaiLi.Pages
{
    public partial class PhoneAreCodePage : ContentPage
    {
        /// <summary>
        /// Public delegate field raised on tap. The sender argument is the chosen PhoneAreModel,
        /// not this page, so handlers cast the sender to read Code.
        /// </summary>
        public EventHandler Selected;

        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);
        private List<PhoneAreModel> list = new List<PhoneAreModel>();
        public PhoneAreCodePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            InitViews();

        }
        protected override void OnAppearing(){
            base.OnAppearing();
            // Runs on every appearance, so the list is reloaded each time the page returns to
            // view.
            GetAreCodeList();
         }
        private void GetAreCodeList()
        {

            // The request's data is the fixed string shown, signed the same way as other requests.
            ModelBase<string> data = new ModelBase<string> { Data = "GetCountry" };
            data.Sign = data.MakeSign();
            DialogManager.Show(null, false);
            HttpRequest.AsyncPost< ModelBase<string>, APIResult<List<PhoneAreModel>>>
                (APIPath.GetCountry, data, (result) =>
                {
                    // On Code 0 the returned list replaces the field and the rows are rebuilt.
                    // Clearing stack first keeps a reload from duplicating rows.
                    if (result.Code == 0)
                    {
                        DialogManager.Dismiss();
                        list = result.Data;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            stack.Children.Clear();
                            foreach (var item in list)
                            {
                                InitItems(item);
                            }
                        });

                    }
                    else
                        DialogManager.Show(result.Message, false);
                },

                (httpError) =>
                {
                    DialogManager.Show(httpError.Message, false);

                },

                (error) =>
                {
                    DialogManager.Show(error.Message, false);

                });

        }
        private void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("选择国际和地区");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            rootGrid.Children.Add(topBar, 0, 0);

            topBar.LeftButtonClick += (sender, e) => {
                // Closes the page the same way a row tap does, so it works whether the page was
                // pushed or shown modally.
                if (Parent is NavigationPage) this.Navigation.PopAsync(); else this.Navigation.PopModalAsync();
            };

        }
        private void InitItems(PhoneAreModel model)
        {
            double itemHeight = 40;
            StackLayout item = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0,
                HeightRequest = itemHeight,
                BackgroundColor = Color.Transparent,
            };
            StackLayout stk = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent, Orientation = StackOrientation.Vertical };
            // Names are URL-decoded before display, so encoded names from the server appear as
            // plain text.
            Label countryName = new Label
            {
                Text = WebUtility.UrlDecode(model.Name),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HeightRequest = itemHeight,
                WidthRequest = 100,
                BackgroundColor = Color.Transparent
            };
            stk.Children.Add(countryName);
            Label space = new Label
            {
                HeightRequest = itemHeight,
                WidthRequest = 100,
            };
            stk.Children.Add(space);
            Label countryCode = new Label
            {
                Text = model.Code,
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                HeightRequest = itemHeight,
                WidthRequest = 100,
                FontSize = 12,
            };
            stk.Children.Add(countryCode);
            Label line = new Label
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 0.5,
            };
            item.Children.Add(stk);
            item.Children.Add(line);
            stack.Children.Add(item);
            var tap = new TapGestureRecognizer();
            if (Device.RuntimePlatform == Device.Android)
            {
                item.BackgroundColor = Color.Transparent;
            }
            // The tap recognizer sits on the inner column only, so the divider line added beside
            // it does not respond to taps.
            stk.GestureRecognizers.Add(tap);
            tap.Tapped += (sender, e) =>
            {
                Debug.WriteLine(countryName.Text + "   " + countryCode.Text);
                // Selected is raised before the page closes, so the subscriber gets the model
                // first. With no subscriber, the tap only closes the page.
                Selected?.Invoke(model, e);
                if (Parent is NavigationPage)
                    this.Navigation.PopAsync();
                else
                    this.Navigation.PopModalAsync();
            };
        }
    }
}
