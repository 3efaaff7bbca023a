/*
 * Shows the outcome of an authentication step. It adds a black top bar to the XAML root grid, then
 * an image and message chosen by isSuccess, and a confirm button. The back button and the confirm
 * button behave the same way. On success they pop two pages without animation; on failure they pop
 * one page with animation.
 */
using DaiLi.Config;
using Framework.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DaiLi.Pages.Authentication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenResultPage : ContentPage
    {
        DaiLi.Control.DefaultNavigatioinBar topBar = new Control.DefaultNavigatioinBar(40);


        public AuthenResultPage(bool isSuccess ,string message)
        {
            // Must run before InitViews, because rootGrid, imgStack, btnStack and res_text come
            // from the XAML it loads.
            InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false); 
            InitViews(isSuccess , message);

        }

        void InitViews(bool isSuccess , string message)
        {
            topBar.BackgroundColor = Color.Black;
            // This title is only a placeholder; it is replaced further down by the success or
            // failure title.
            topBar.SetTitle( "认证结果");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            // Placed in row 0, column 0 of the XAML grid.
            rootGrid.Children.Add(topBar, 0, 0);

            topBar.LeftButtonClick += (sender, e) => {
                if(isSuccess){
                    // Two unanimated pops remove this page and the page beneath it; a failure pops
                    // only this page, so the user lands back where they can retry.
                    this.Navigation.PopAsync(false);
                    this.Navigation.PopAsync(false);
                }else{
                    this.Navigation.PopAsync();
                }
            };

            // The image is a square sized from the screen width, e.g. ScreenWidth 375 gives 375 /
            // 3 + 40 = 165 on each side, then drawn at 90% by Scale.
            var height = DefaultConfig.ScreenWidth / 3 + 40;
            var image = new Image { WidthRequest = height ,HeightRequest = height ,Aspect = Aspect.AspectFill ,Scale =0.9};
          	this.imgStack.Children.Add(image);
            if(isSuccess){
                image.Source = "authen_success";
                res_text.Text = message;
                topBar.SetTitle("认证成功");
            }else{
                image.Source = "authen_failed";
                res_text.Text = message;
                topBar.SetTitle("认证失败");
             }
             var confirmBtn = new CustomButton
            {
                Text = "确定",
                TextColor = Color.White,
                WidthRequest = 120,
                HeightRequest = 40,
                BackgroundColor = Color.Black,
                BorderRadius = 0

            };
			this.btnStack.Children.Add(confirmBtn);
            confirmBtn.Clicked += (sender, e) => {
                if (isSuccess)
                {
                    this.Navigation.PopAsync(false);
                    this.Navigation.PopAsync(false);
                }
                else
                {
                    this.Navigation.PopAsync();
                }
            };
        }
    }
}
