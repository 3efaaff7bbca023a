/*
 * Plain data holder for two image names and two text strings, with no logic.
 */
using DaiLi.Config;

namespace DaiLi.Views
{
	public class AuthenticationViewModel
	{
		public string img {
			get;
			set;
		}
		public string imgUp {
			get;
			set;
		}

		public string content1 {
			get;
			set;
		}
		public string content2 {
			get;
			set;
		}
		public AuthenticationViewModel ()
		{
		}
	}
}
