using Velvivio.Toolkit.Attributes;

namespace Velvivio.Model.Settings
{
    public enum ServerTypeEnum
    {
        //The order is important, do not edit
        [Localized("Debug")]
        Debug = 0,
        [Localized("PreProduction")]
        Preprod = 1,
        [Localized("Production")]
        Prod = 2
    }
}
