/*
 * An Xamarin.Forms label with a public integer tag field attached.
 */
using Xamarin.Forms;

namespace DaiLi.Control
{
    public class CustomLabel : Label
    {
        public int Tag;

        public CustomLabel()
        {
        }
    }
}
