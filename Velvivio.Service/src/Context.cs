/*
 * Holds the currency type and tax label that price-building code reads through the shared
 * Instance; each Context is immutable, so Set swaps in a whole new one instead of editing it.
 */
using Velvivio.Model.Settings.CurrencyType;

namespace Velvivio.Service
{
    public class Context
    {
        public static Context Instance { get; private set; } = new Context(CurrencyTypeEnum.Euro, "T.V.A.");

        public CurrencyTypeEnum CurrencyType { get; }
        public string TaxName { get; }

        public static void Set(CurrencyTypeEnum currencyType, string taxName)
        {
            Instance = new Context(currencyType, taxName);
        }

        public Context(CurrencyTypeEnum currencyType, string taxName)
        {
            CurrencyType = currencyType;
            TaxName = taxName;
        }
    }
}
