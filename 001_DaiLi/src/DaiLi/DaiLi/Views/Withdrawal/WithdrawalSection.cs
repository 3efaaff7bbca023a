/*
 * Declares a table section type for ViewCell rows that adds nothing to its base.
 */
using Xamarin.Forms;

namespace DaiLi.Views.Withdrawal
{
    public class WithdrawalTableSection:TableSectionBase<ViewCell>
    {
        public WithdrawalTableSection() : base()
        {

        }
    }
}
