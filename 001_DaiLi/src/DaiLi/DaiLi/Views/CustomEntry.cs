/*
 * Entry with a bindable ReturnType defaulting to Done and its own Completed event, which
 * InvokeCompleted raises with this entry as sender and null args.
 */
using System;
using Xamarin.Forms;

namespace DaiLi.Views
{
	public class CustomEntry : Entry
	{
		public static readonly BindableProperty ReturnTypeProperty =
			BindableProperty.Create<CustomEntry, ReturnType>(
				s => s.ReturnType, ReturnType.Done);
		public ReturnType ReturnType
		{
			get { return(ReturnType)GetValue(ReturnTypeProperty); }
			set { SetValue(ReturnTypeProperty, value); }
		}

		public event EventHandler Completed;

		public void InvokeCompleted()
		{
			if (this.Completed != null)
			{
				this.Completed(this, null);
			}
		}
	}
}
