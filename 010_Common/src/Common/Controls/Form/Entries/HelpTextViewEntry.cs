using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A help text in which web addresses become tappable links.
	/// </summary>
	public class HelpTextViewEntry : FormEntry<string>
	{
		static readonly Regex s_UrlRegex = new Regex(@"((https?://)|(www\.))[^\s<>""]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		public HelpTextViewEntry()
		{
		}

		public HelpTextViewEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}

		public override bool IsValid()
		{
			return true;
		}

		/// <summary>
		/// The web addresses in the text. An address without a scheme opens over https; trailing
		/// punctuation is left out of the link.
		/// </summary>
		public static List<HelpTextLink> GetChecklistHelpTextLinks(string text)
		{
			var links = new List<HelpTextLink>();
			if (string.IsNullOrEmpty(text))
				return links;

			foreach (Match match in s_UrlRegex.Matches(text))
			{
				var url = match.Value.TrimEnd('.', ',', ';', ':', '!', '?', ')', ']');
				var address = url.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "https://" + url : url;
				if (Uri.TryCreate(address, UriKind.Absolute, out var uri))
				{
					links.Add(new HelpTextLink { FirstIndexInString = match.Index, LastIndexInString = match.Index + url.Length, Uri = uri });
				}
			}
			return links;
		}

		/// <summary>
		/// A label of the text whose links are green, tappable spans that open them.
		/// </summary>
		public static Label GetLabelParsedForUrls(string text)
		{
			var formatted = new FormattedString();
			var position = 0;
			text = text ?? string.Empty;

			foreach (var link in GetChecklistHelpTextLinks(text))
			{
				if (link.FirstIndexInString > position)
					formatted.Spans.Add(new Span { Text = text.Substring(position, link.FirstIndexInString - position) });

				var span = new Span { Text = text.Substring(link.FirstIndexInString, link.LastIndexInString - link.FirstIndexInString), TextColor = CalbedexColors.CalbedexGreen };
				var uri = link.Uri;
				span.GestureRecognizers.Add(new TapGestureRecognizer { Command = new ClickCommand(() => Device.OpenUri(uri)) });
				formatted.Spans.Add(span);
				position = link.LastIndexInString;
			}
			if (position < text.Length)
				formatted.Spans.Add(new Span { Text = text.Substring(position) });

			return new Label { FormattedText = formatted };
		}
	}
}
