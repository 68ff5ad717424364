/*
 * Customer kinds, each with a Localized key equal to its member name. Zero is Unknown.
 */
using Velvivio.Toolkit.Attributes;

namespace Velvivio.Model.Customer.Type
{
    public enum CustomerTypeEnum
    {
        [Localized("Unknown")] Unknown = 0,
        [Localized("Company")] Company = 1,
        [Localized("Regular")] Regular = 2
    }
}
