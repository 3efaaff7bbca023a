/*
 * Shows the user agreement as scrolling text under a custom black top bar. The bar's back button
 * pops the page. The constructor hides the system navigation bar, sets a light grey background and
 * builds the views once.
 */
using DaiLi.Control;
using Xamarin.Forms;

namespace DaiLi.Pages
{
    /// <summary>
    /// 用户协议
    /// </summary>
    public class PrivacyPage : ContentPage
    {
        DefaultNavigatioinBar topBar = new DefaultNavigatioinBar(40);

        public PrivacyPage()
        {
            // Hidden so that only the custom top bar shows and the page does not get two bars.
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.FromRgb(242, 242, 242);
            InitViews();
        }

        void InitViews()
        {
            topBar.BackgroundColor = Color.Black;
            topBar.SetTitle("用户协议");
            topBar.SetLeftBtn("back");
            topBar.TitleLab.TextColor = Color.White;
            topBar.LeftButtonClick += (sender, e) =>
            {
                // The page must have been pushed onto a NavigationPage for PopAsync to return to
                // the previous page.
                Navigation.PopAsync();
            };

            var content = new Label
            {
                Text = AgreementText,
                FontSize = 14,
                TextColor = Color.Black
            };
            // FillAndExpand lets the scroll view take all the height below the bar, so long text
            // scrolls instead of being cut off.
            var scroll = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(15),
                    Children = { content }
                },
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            Content = new StackLayout
            {
                Spacing = 0,
                Children = { topBar, scroll }
            };
        }

        /// <summary>
        /// Fixed agreement text, so changing the terms means editing this constant.
        /// </summary>
        const string AgreementText =
            "欢迎使用DORBEREL代理！\n\n" +
            "一、协议的接受\n" +
            "在注册和使用本应用前，请您仔细阅读本协议。您注册或使用本应用，即表示您已阅读并同意本协议的全部内容。\n\n" +
            "二、账号注册与使用\n" +
            "1. 您应使用本人手机号码注册，并保证所填写的信息真实、准确、完整。\n" +
            "2. 您应妥善保管账号、登录密码及提现密码，因保管不当造成的损失由您自行承担。\n" +
            "3. 账号仅限本人使用，不得转让、出借或出售。\n\n" +
            "三、代理权利与义务\n" +
            "1. 代理可通过本应用查看团队、订单及佣金，并按规定申请提现。\n" +
            "2. 提现前需完成实名认证、身份证认证、绑定银行卡并设置提现密码。\n" +
            "3. 代理应遵守国家法律法规，不得从事任何违法或损害他人权益的活动。\n\n" +
            "四、隐私保护\n" +
            "我们仅在提供服务所必需的范围内收集和使用您的个人信息，并采取合理措施保护您的信息安全，未经您的同意不会向第三方披露，法律法规另有规定的除外。\n\n" +
            "五、协议的修改\n" +
            "我们有权根据需要修改本协议，修改后的协议在本应用公布后生效。您继续使用本应用即视为接受修改后的协议。\n\n" +
            "六、其他\n" +
            "本协议的解释、效力及纠纷解决均适用中华人民共和国法律。";
    }
}
