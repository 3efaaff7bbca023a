/*
 * Return-key kinds are implicitly numbered from zero: Go is 0 through Search at 4.
 */
namespace DaiLi.Views
{
    public enum ReturnType
    {
        Go,
        Next,
        Done,
        Send,
        Search
    }
}
