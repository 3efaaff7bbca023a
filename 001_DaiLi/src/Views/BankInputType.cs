/*
 * Bank input modes are implicitly numbered 0, 1 and 2 in declaration order.
 */
namespace DaiLi.Views
{
    public enum BankInputType
    {
        Default,
        ChooseBank,
        Are ,
      

    }
}
