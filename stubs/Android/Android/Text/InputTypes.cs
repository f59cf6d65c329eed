// Stands in for Android.Text.InputTypes of Mono.Android.
using System;

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		ClassDatetime = 4,
		NumberFlagSigned = 4096,
		NumberFlagDecimal = 8192,
		TextFlagCapCharacters = 4096,
		TextFlagCapWords = 8192,
		TextFlagCapSentences = 16384,
		TextFlagAutoCorrect = 32768,
		TextFlagMultiLine = 131072,
		TextFlagNoSuggestions = 524288,
		TextVariationUri = 16,
		TextVariationEmailAddress = 32,
		TextVariationPassword = 128,
		TextVariationVisiblePassword = 144,
		NumberVariationPassword = 16,
	}
}
