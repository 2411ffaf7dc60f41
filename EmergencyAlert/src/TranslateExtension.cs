/*
 * A XAML markup extension that replaces its Text with the translated string from the shared
 * language manager.
 */
using System;
using System.Resources;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace EmergencyAlert
{
	/// <summary>
	/// Lets the key be written as the element's content instead of a Text attribute.
	/// </summary>
	[ContentProperty ("Text")]
	public class TranslateExtension : IMarkupExtension
	{
		public string Text { get; set; }
		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (Text == null)
				return null;

			// Text serves as both the lookup key and the comment.
			return LanguageManager.SharedInstance().Localize(Text, Text);
		}

	}
}
