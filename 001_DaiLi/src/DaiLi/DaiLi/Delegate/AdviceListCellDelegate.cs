/*
 * Relays a recommend action from an AdviceListCell: Recommend raises the static RecommendAction,
 * so any instance reaches every subscriber, and it does nothing without one.
 */
using System;
using DaiLi.Views;

namespace DaiLi.Delegate
{
    public class AdviceListCellDelegate
    {
        public AdviceListCellDelegate()
        {
        }
        public static event RecommendDelegate RecommendAction;
        public delegate void RecommendDelegate(AdviceListCell sender);
        internal void Recommend(AdviceListCell sender)
        {
            if (RecommendAction != null)
            {
                RecommendAction(sender);
            }
        }
    }
}
