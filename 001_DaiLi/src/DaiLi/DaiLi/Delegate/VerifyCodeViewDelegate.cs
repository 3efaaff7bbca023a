/*
 * Empty class: only a parameterless constructor, no events or other members.
 */
using System;

using Xamarin.Forms;

namespace DaiLi.Delegate
{
	public class VerifyCodeViewDelegate
	{
		public VerifyCodeViewDelegate()
		{
		}
	}
}
