/*
 * Converts invoice types between the enum and the strings "classic" and "proforma".
 */
namespace Velvivio.Model.Invoice.Type
{
    public static class InvoiceTypeHelper
	{
		private const string Classic = "classic";
		private const string Proforma = "proforma";

		public static string AsString(this InvoiceTypeEnum type)
		{
			return type switch
			{
				InvoiceTypeEnum.Classic => Classic,
				InvoiceTypeEnum.Proforma => Proforma,
				_ => string.Empty,
			};
		}

		/// <summary>
		/// Exact, case-sensitive match; any other input, null included, gives Unknown.
		/// </summary>
		public static InvoiceTypeEnum ToEnum(string type)
		{
			return type switch
			{
				Classic => InvoiceTypeEnum.Classic,
				Proforma => InvoiceTypeEnum.Proforma,
				_ => InvoiceTypeEnum.Unknown,
			};
		}
	}
}
