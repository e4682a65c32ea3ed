/*
 * Immutable value holding the printer's auto-off time, feed length and language name, plus shared
 * restrictions that bound each of them. FromValuesOrDefault swaps any value its restriction
 * rejects for that restriction's default, so values read back from a device still give a usable
 * config, while BuildDefault takes all three defaults. Equals and GetHashCode compare all three
 * fields, which lets a caller tell whether a pending config is the same one that was just
 * uploaded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Valrenia.POVX.Printers.Config
{
	/// <summary>
	/// POV2 configuration values.
	/// </summary>
	public sealed class Pov2Config
	{
		/// <summary>
		/// Default restriction for auto power-off time.
		/// </summary>
		public static MinMaxIntRestriction AutoOffRestriction { get; } = new MinMaxIntRestriction(0, 9999, 300, 1);

		/// <summary>
		/// Default restriction for feed length.
		/// </summary>
		public static MinMaxIntRestriction FeedLengthRestriction { get; } = new MinMaxIntRestriction(56, 800, 124, 1);

		/// <summary>
		/// Default restriction for language.
		/// </summary>
		public static IOptionsRestriction<string> LanguageRestriction { get; } = new OptionsRestriction<string>(BuildLanguagesList(), LanguageEnum.English.ToString());

		/// <summary>
		/// No restriction is checked here; FromValuesOrDefault is the path that replaces values
		/// that do not fit.
		/// </summary>
		public Pov2Config(int autoOffTime, int feedLength, string language)
		{
			AutoOffTime = autoOffTime;
			FeedLength = feedLength;
			Language = language;
		}

		public int AutoOffTime { get; }
		public int FeedLength { get; }
		public string Language { get; }

		public static Pov2Config BuildDefault()
		{
			return new Pov2Config(
				AutoOffRestriction.Default,
				FeedLengthRestriction.Default,
				LanguageRestriction.Default);
		}

		/// <summary>
		/// Each field falls back on its own, so an unknown language name gets the language default
		/// while a valid auto-off time and feed length are kept.
		/// </summary>
		public static Pov2Config FromValuesOrDefault(int autoOffTime, int feedLength, string language)
		{
			int resAutoOffTime = ValueOrDefault(autoOffTime, AutoOffRestriction);
			int resFeedLength = ValueOrDefault(feedLength, FeedLengthRestriction);
			string resLanguage = ValueOrDefault(language, LanguageRestriction);
			return new Pov2Config(resAutoOffTime, resFeedLength, resLanguage);
		}

		private static T ValueOrDefault<T>(T value, IConfigRestriction<T> restriction)
		{
			return restriction.Fits(value) ? value : restriction.Default;
		}

		/// <summary>
		/// The options are every LanguageEnum name except Unknown, wrapped read-only because the
		/// list sits in a static restriction shared by all callers.
		/// </summary>
		private static IReadOnlyList<string> BuildLanguagesList()
		{
			var languages = new List<string>(System.Enum.GetNames(typeof(LanguageEnum)));
			languages.Remove(LanguageEnum.Unknown.ToString());
			return new ReadOnlyCollection<string>(languages);
		}

		public override bool Equals(object obj)
		{
			var config = obj as Pov2Config;
			// Language is compared with string ==, which is ordinal and case-sensitive; a null or
			// non-Pov2Config argument gives false.
			return config != null &&
			       AutoOffTime == config.AutoOffTime &&
			       FeedLength == config.FeedLength &&
			       Language == config.Language;
		}

		public override int GetHashCode()
		{
			// Mixes the same three fields Equals compares, so equal configs hash alike; a null
			// Language hashes through the default comparer without throwing.
			var hashCode = 1042962338;
			hashCode = hashCode * -1521134295 + AutoOffTime.GetHashCode();
			hashCode = hashCode * -1521134295 + FeedLength.GetHashCode();
			hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Language);
			return hashCode;
		}
	}
}
