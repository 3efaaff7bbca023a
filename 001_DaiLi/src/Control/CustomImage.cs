/*
 * An Xamarin.Forms image with a public integer tag field attached.
 */
using Xamarin.Forms;
namespace DaiLi.Control
{
    public class CustomImage : Image
    {
        public int Tag;
        public CustomImage()
        {
        }
    }
}
