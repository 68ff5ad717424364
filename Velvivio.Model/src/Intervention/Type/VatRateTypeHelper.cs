/*
 * Parses the VAT rate mode code of an intervention type into its enum. Only the exact lowercase
 * codes match, and anything else, null included, gives Unknown.
 */
namespace Velvivio.Model.Intervention.Type
{
	public static class VatRateTypeHelper
	{
		private const string Default = "default";
		private const string SingleRate = "single_rate";
		private const string MultipleRate = "multiple_rate";

		public static VatRateTypeEnum ToEnum(string vatRateType)
		{
			switch (vatRateType)
			{
				case Default: return VatRateTypeEnum.Default;
				case SingleRate: return VatRateTypeEnum.SingleRate;
				case MultipleRate: return VatRateTypeEnum.MultipleRate;
				default: return VatRateTypeEnum.Unknown;
			}
		}
	}
}
