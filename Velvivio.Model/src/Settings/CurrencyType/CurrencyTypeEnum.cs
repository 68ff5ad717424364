/*
 * Supported currencies; Dollar is first, so it is the default value.
 */
using Velvivio.Toolkit.Attributes;
using Newtonsoft.Json;

namespace Velvivio.Model.Settings.CurrencyType
{
    public enum CurrencyTypeEnum
    {
        Dollar,
        Euro,
        CfpFranc,
        SwissFranc,
        PoundSterling
    }
}
