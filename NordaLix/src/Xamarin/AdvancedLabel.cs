/*
 * Renders a string that may contain anchor tags as this Label's FormattedText, with each link as
 * its own tappable Span. Setting HtmlText, LinkColor or Decorations rebuilds FormattedText through
 * ConvertString. ConvertString runs RegexUtils.Autohyperlink, then ConvertHtml splits the result
 * with ProcessString and turns each section into a Span via CreateSpan. Label instances send link
 * taps to their LinkClicked event, while the static one-argument overloads wire taps to
 * OpenCommand, which opens the URL on the device.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Windows.Input;

using System.Text.RegularExpressions;

using NordaLix.Utils;

namespace NordaLix.Xamarin
{
    public class AdvancedLabel : Label
    {

		/// <summary>
		/// Read when each label's linkcolor field is initialized and by the static overloads, so
		/// changing it affects only labels created afterwards and later static conversions.
		/// </summary>
		public static Color LINK_COLOR = NordaLix.Design.LinkColor;

        public event EventHandler<ClickedEventArgs> LinkClicked;

		/// <summary>
		/// Shared by the static overloads; new Uri throws for a link that is not a valid absolute
		/// URI.
		/// </summary>
		static ICommand OpenCommand = new Command<string>((url) => {
			Device.OpenUri(new Uri(url));
		});

        ICommand ClickCommand;

        public AdvancedLabel()
        {

            // A tap on one of this label's links raises LinkClicked with the link's href as the
            // URL instead of opening it; with no handler attached the tap does nothing.
            ClickCommand = new Command<String>((url) =>
            {
                LinkClicked?.Invoke(this,new ClickedEventArgs(0,url));
            });

        }

        public class StringSection
        {
            public string Text { get; set; }
            public string Link { get; set; }
        }

        Color linkcolor = LINK_COLOR;
        public Color LinkColor
        {
            get
            {
                return linkcolor;
            }
            set
            {
                linkcolor = value;
                UpdateFormattedText();
                OnPropertyChanged("LinkColor");
            }
        }

        TextDecorations decorations;
        public TextDecorations Decorations
        {
            get
            {
                return decorations;
            }
            set
            {
                decorations = value;
                UpdateFormattedText();
                OnPropertyChanged("Decorations");
            }
        }

        string htmltext;
        public string HtmlText
        {
            get
            {
                return htmltext;
            }
            set
            {
                htmltext = value;
                UpdateFormattedText();
                OnPropertyChanged("HtmlText");
            }
        }

        void UpdateFormattedText()
        {
            // A null HtmlText clears FormattedText rather than being converted.
            FormattedText = htmltext == null ? null : ConvertString(htmltext, LinkColor, Decorations, ClickCommand);
        }

        public static FormattedString ConvertString(String value)
        {
            return ConvertString(value, LINK_COLOR, TextDecorations.None, OpenCommand);
        }

        public static FormattedString ConvertString(String value, Color color, TextDecorations decorations, ICommand command)
        {
            return ConvertHtml(RegexUtils.Autohyperlink(value), color, decorations, command);
        }

		public static FormattedString ConvertHtml(String value)
		{
			return ConvertHtml(value, LINK_COLOR, TextDecorations.None, OpenCommand);
		}

		public static FormattedString ConvertHtml(String value, Color color, TextDecorations decoration, ICommand command)
		{
			var result = new FormattedString();
            foreach (var section in ProcessString(value))
			{
				result.Spans.Add(CreateSpan(section, color, decoration, command));
			}
			return result;
		}

		public static Span CreateSpan(StringSection section)
		{
            return CreateSpan(section, LINK_COLOR, TextDecorations.None, OpenCommand);
		}

		public static Span CreateSpan(StringSection section, Color color, TextDecorations decoration, ICommand command)
		{
			var span = new Span
			{
				Text = section.Text
			};

			// Only sections with a link get the tap recognizer, decoration and color; plain spans
			// keep the label's own styling.
			if (!string.IsNullOrEmpty(section.Link))
			{
                span.GestureRecognizers.Add(new TapGestureRecognizer() { Command = command, CommandParameter = section.Link });
                    
				span.TextDecorations = decoration;
				span.TextColor = color;
			}

			return span;
		}

		/// <summary>
		/// Splits text into alternating plain and link sections, always starting and ending with a
		/// plain one that may be empty. Example: Hi &lt;a href="u"&gt;there&lt;/a&gt;! gives "Hi ",
		/// then Text "there" with Link "u", then "!".
		/// </summary>
		public static IList<StringSection> ProcessString(string rawText)
		{
			var matches = Regex.Matches(rawText, @"(<a.*?>.*?</a>)", RegexOptions.Singleline);

			var list = new List<StringSection>();
			int lastPosition = 0;

			foreach (Match match in matches)
			{
				var str = match.Value;

				list.Add(new StringSection { Text = rawText.Substring(lastPosition, match.Index - lastPosition) });
				lastPosition = match.Index + match.Length;

				// Link is the non-space run between href=" and a closing quote; an anchor without
				// href gets an empty Link, so CreateSpan renders it as plain text. Text strips
				// every tag and keeps only the inner words.
				var section = new StringSection
				{
					Link = Regex.Match(match.Value, @"(?<=href=\"")[\S]+(?=\"")").Value,
					Text = Regex.Replace(match.Value, @"<.*?>", string.Empty) //we don't want the html code in our final value, just the text
				};

				list.Add(section);
			}
			list.Add(new StringSection { Text = rawText.Substring(lastPosition) });

			return list;
		}
    }
}
