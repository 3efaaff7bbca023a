/*
 * Numbering starts at one: Phone is 1 through BankCardCity at 7, so zero has no name.
 */
namespace DaiLi.Views
{
    public enum InputType
    {
        Phone = 1,
        Passwd,
        Code,
        VCode,
        Nomal,
        BankName,
        BankCardCity
    }
}
