/*
 * Parses the time-spent calculation code of an intervention type into its enum. The constant named
 * Rounded holds "custom" and gives Custom. Any other text, null included, gives Unknown.
 */
namespace Velvivio.Model.Intervention.Type
{
	public static class CalculatingTimeSpentTypeHelper
	{
		private const string Real = "real";
		private const string Rounded = "custom";
		private const string NotCalculated = "not_calculated";

		public static CalculatingTimeSpentTypeEnum ToEnum(string calculatingTimeSpentType)
		{
			switch (calculatingTimeSpentType)
			{
				case Real: return CalculatingTimeSpentTypeEnum.Real;
				case Rounded: return CalculatingTimeSpentTypeEnum.Custom;
				case NotCalculated: return CalculatingTimeSpentTypeEnum.NotCalculated;
				default: return CalculatingTimeSpentTypeEnum.Unknown;
			}
		}
	}
}
