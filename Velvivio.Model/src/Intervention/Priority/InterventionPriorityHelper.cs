/*
 * Converts intervention priorities between the enum and lowercase text codes, and picks a display
 * colour for each one. AsString and ToEnum are inverses for Normal, Medium and High. Any other
 * enum value becomes an empty string, and any other text becomes Unknown. Matching is
 * case-sensitive, so "High" or null both give Unknown.
 */
using Xamarin.Forms;

namespace Velvivio.Model.Intervention.Priority
{
	public static class InterventionPriorityHelper
	{
		private const string Normal = "normal";
		private const string Medium = "medium";
		private const string High = "high";

		public static string AsString(this InterventionPriorityEnum priority)
		{
			switch (priority)
			{
				case InterventionPriorityEnum.Normal: return Normal;
				case InterventionPriorityEnum.Medium: return Medium;
				case InterventionPriorityEnum.High: return High;
				default: return string.Empty;
			}
		}

		public static InterventionPriorityEnum ToEnum(string priority)
		{
			switch (priority)
			{
				case Normal: return InterventionPriorityEnum.Normal;
				case Medium: return InterventionPriorityEnum.Medium;
				case High: return InterventionPriorityEnum.High;
				default: return InterventionPriorityEnum.Unknown;
			}
		}

		/// <summary>
		/// Only Medium and High get a fixed colour. Normal and Unknown both fall back to
		/// Transparent.
		/// </summary>
		public static Color GetColor(this InterventionPriorityEnum priority)
		{
			switch (priority)
			{
				case InterventionPriorityEnum.Medium: return Color.FromHex("FFC107");
				case InterventionPriorityEnum.High: return Color.FromHex("F44336");
				default: return Color.Transparent;
			}
		}
	}
}
