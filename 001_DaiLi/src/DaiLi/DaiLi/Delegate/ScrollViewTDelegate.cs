/*
 * Relays drag start and drag end of a DefaultScrollView through two static events. Each instance
 * method raises its event with the scroll view as sender, so subscribers hear every instance, and
 * does nothing when no one is subscribed.
 */
using System;
using DaiLi.Control;

namespace DaiLi.Delegate
{
    public class ScrollViewTDelegate
    {
        public ScrollViewTDelegate()
        {
        }
        public static event DraggingEndDelegate DraggingStartAction;
        public delegate void DraggingStartelegate(DefaultScrollView sender);
        internal void DraggingStart(DefaultScrollView sender)
        {
            if (DraggingStartAction != null)
            {
               DraggingStartAction(sender);
            }
        }

        public static event DraggingEndDelegate DraggingEndAction;
        public delegate void DraggingEndDelegate(DefaultScrollView sender);
        internal void DraggingEnd(DefaultScrollView sender)
        {
            if (DraggingEndAction != null)
            {
                DraggingEndAction(sender);
            }
        }
    }
}
