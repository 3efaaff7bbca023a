/*
 * Provides a table that only raises refresh and load-more events for outside code to handle. Its
 * static cHeight also fixes the height of each WithdrawalTableCell.
 */
using System;
using Xamarin.Forms;
namespace DaiLi.Views.Withdrawal
{
    public class WithdrawalTableView: TableView
    {
        //刷新事件
        public EventHandler ReflashEvent;
        public EventHandler LoadMoreEvent;
        /// <summary>
        /// Static so that cells can read the row height when they are built, without holding a
        /// reference to the table.
        /// </summary>
        public static double  cHeight = 80;
        public Color GroupHeaderColor = Color.Black;

        public WithdrawalTableView():base()
        {
           
           
        }

        public void Reflash()
        {
            ReflashEvent?.Invoke(this,new EventArgs());
        }

        public void LoadMore()
        {
            LoadMoreEvent?.Invoke(this, new EventArgs());
        }
    }
}
