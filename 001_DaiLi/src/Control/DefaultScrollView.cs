/*
 * Records ScrollX when a drag starts and ends, sets IsLeft from the two offsets and forwards each
 * event to a ScrollViewTDelegate.
 */
using System.Diagnostics;
using DaiLi.Delegate;
using Xamarin.Forms;
namespace DaiLi.Control
{
    public class DefaultScrollView : ScrollView
    {
        public double StartX = 0;
        public double EndX = 0;
        public bool IsLeft = false;
        ScrollViewTDelegate del = new ScrollViewTDelegate();
		public DefaultScrollView()
		{
		}

        public void DraggingEnd()
        {
            EndX = this.ScrollX;
            Debug.WriteLine("start = " + StartX + "end = " + EndX);
            // Start 300 and end 100 give IsLeft false; equal offsets count as true.
            if(StartX-EndX > 0) IsLeft = false;
            else IsLeft = true;
            del.DraggingEnd(this);
        }

        public void DraggingStart()
        {
            StartX = this.ScrollX;
            del.DraggingStart(this);
        }
    }
}
