/*
 * Translates currencies between three forms: ToEnum parses the settings string, ToSymbol gives the
 * text shown next to amounts, and ToIcon gives an icon name.
 */
namespace Velvivio.Model.Settings.CurrencyType
{
  public static class CurrencyTypeHelper
  {
    private const string Dollar = "dollar";
    private const string CfpFranc = "cfp_franc";
    private const string SwissFranc = "swiss_franc";
    private const string PoundSterling = "pound_sterling";

    /// <summary>
    /// Matching is exact and case-sensitive, so null, "euro", "Dollar" or any unknown string all
    /// fall through to Euro.
    /// </summary>
    public static CurrencyTypeEnum ToEnum(string currencyType)
    {
      switch (currencyType)
      {
        case Dollar:
          return CurrencyTypeEnum.Dollar;
        case CfpFranc:
          return CurrencyTypeEnum.CfpFranc;
        case SwissFranc:
          return CurrencyTypeEnum.SwissFranc;
        case PoundSterling:
          return CurrencyTypeEnum.PoundSterling;
        default:
          return CurrencyTypeEnum.Euro;
      }
    }

    public static string ToSymbol(this CurrencyTypeEnum currencyType)
    {
      switch (currencyType)
      {
        case CurrencyTypeEnum.Dollar:
          return "$";
        case CurrencyTypeEnum.CfpFranc:
          return "XPF";
        case CurrencyTypeEnum.SwissFranc:
          return "CHF";
        case CurrencyTypeEnum.PoundSterling:
          return "£";
        default:
          // Reached by Euro and by any value not listed above.
          return "€";
      }
    }

    public static string ToIcon(this CurrencyTypeEnum currencyType)
    {
      switch (currencyType)
      {
        case CurrencyTypeEnum.Euro:
          return "fa-eur";
        case CurrencyTypeEnum.Dollar:
          return "fa-usd";
        case CurrencyTypeEnum.PoundSterling:
          return "fa-gbp";
        default:
          // CfpFranc and SwissFranc have no dedicated icon and share this generic one.
          return "fa-money";
      }
    }
  }
}
