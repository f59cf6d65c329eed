using System;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A link found in a help text: where it starts, where it ends (exclusive) and where it leads.
	/// </summary>
	public class HelpTextLink
	{
		public int FirstIndexInString { get; set; }
		public int LastIndexInString { get; set; }
		public Uri Uri { get; set; }
	}
}
