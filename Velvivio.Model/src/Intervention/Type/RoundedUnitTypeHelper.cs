/*
 * Parses rounding unit codes into their enum, and gives the length of each unit in minutes.
 * Unmatched text, null included, gives Unknown, which ToMin maps to 0. Example:
 * ToEnum("half_hour").ToMin() is 30, but ToEnum("hours").ToMin() is 0.
 */
namespace Velvivio.Model.Intervention.Type
{
	public static class RoundedUnitTypeHelper
	{
		private const string QuarterHour = "quarter_hour";
		private const string HalfHour = "half_hour";
		private const string Hour = "hour";

		public static RoundedUnitTypeEnum ToEnum(string roundedUnitType)
		{
			switch (roundedUnitType)
			{
				case QuarterHour: return RoundedUnitTypeEnum.QuarterHour;
				case HalfHour: return RoundedUnitTypeEnum.HalfHour;
				case Hour: return RoundedUnitTypeEnum.Hour;
				default: return RoundedUnitTypeEnum.Unknown;
			}
		}

		public static int ToMin(this RoundedUnitTypeEnum roundedUnitType)
		{
			switch (roundedUnitType)
			{
				case RoundedUnitTypeEnum.QuarterHour: return 15;
				case RoundedUnitTypeEnum.HalfHour: return 30;
				case RoundedUnitTypeEnum.Hour: return 60;
				default: return 0;
			}
		}
	}
}
