/*
 * Code-behind for a XAML content page whose constructor only loads the compiled XAML layout.
 */
using DaiLi.Config;
using DaiLi.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DaiLi.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AndroidListPage : ContentPage
    {
      
        public AndroidListPage()
        {
            InitializeComponent();
        }
       
    }
}
