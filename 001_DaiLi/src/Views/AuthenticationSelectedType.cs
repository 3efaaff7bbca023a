/*
 * Selection states are numbered zero to three, and None at zero is the default.
 */
namespace DaiLi.Views
{
    public enum AuthenticationSelectedType
    {
        None=0,
        Font=1,
        Back=2,
        RealFont=3
    }
}
