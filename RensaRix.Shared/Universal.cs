using System;
using System.IO;

namespace RensaRix.Shared
{
	/// <summary>
	/// Small conversions the programs share. Each takes the log file to write a failure to ("" writes nowhere)
	/// and returns a neutral value instead of throwing.
	/// </summary>
	public static class Universal
	{
		/// <summary>
		/// A time span as text: "1d 02:03:04" with days, "26:03:04" with the days counted as hours, "1563:04"
		/// with neither.
		/// </summary>
		public static string ConvertTime(TimeSpan timeSpan, bool showDays, bool showHours, string logFile = "")
		{
			try
			{
				if (showDays && showHours)
					return string.Format("{0}d {1:00}:{2:00}:{3:00}", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

				if (showHours)
					return string.Format("{0:00}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);

				return string.Format("{0:00}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
			}
			catch (Exception ex)
			{
				Log(logFile, ex, nameof(ConvertTime));
			}

			return string.Empty;
		}

		/// <summary>
		/// The text left of the first (or, with last, the last) separator; the whole text when it has none.
		/// </summary>
		public static string LeftOf(string text, string separator, string logFile = "", bool last = false)
		{
			try
			{
				var index = last ? text.LastIndexOf(separator, StringComparison.Ordinal) : text.IndexOf(separator, StringComparison.Ordinal);

				return index < 0 ? text : text.Substring(0, index);
			}
			catch (Exception ex)
			{
				Log(logFile, ex, nameof(LeftOf));
			}

			return string.Empty;
		}

		/// <summary>
		/// The text right of the first (or, with last, the last) separator; the whole text when it has none.
		/// </summary>
		public static string RightOf(string text, string separator, string logFile = "", bool last = false)
		{
			try
			{
				var index = last ? text.LastIndexOf(separator, StringComparison.Ordinal) : text.IndexOf(separator, StringComparison.Ordinal);

				return index < 0 ? text : text.Substring(index + separator.Length);
			}
			catch (Exception ex)
			{
				Log(logFile, ex, nameof(RightOf));
			}

			return string.Empty;
		}

		/// <summary>
		/// value as a share of total, scaled: Percent(0.5f, 1, 255) is 127.5, Percent(50, 200) is 25.
		/// </summary>
		public static float Percent(float value, float total, float scale = 100, string logFile = "")
		{
			try
			{
				if (total != 0)
					return value / total * scale;
			}
			catch (Exception ex)
			{
				Log(logFile, ex, nameof(Percent));
			}

			return 0;
		}

		/// <summary>
		/// The number a text holds, or 0.
		/// </summary>
		public static int ToInt32(string value, string logFile = "")
		{
			try
			{
				return Convert.ToInt32(value);
			}
			catch (Exception ex)
			{
				Log(logFile, ex, nameof(ToInt32));
			}

			return 0;
		}

		public static string ToString(int? value, string logFile = "")
		{
			return value.ToString();
		}

		private static void Log(string logFile, Exception ex, string methodName)
		{
			try
			{
				if (!string.IsNullOrEmpty(logFile))
					File.AppendAllText(logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}.{2}: {3}{4}", DateTime.Now,
						typeof(Universal).FullName, methodName, ex, Environment.NewLine));
			}
			catch
			{
				// Nowhere left to report it
			}
		}
	}
}
