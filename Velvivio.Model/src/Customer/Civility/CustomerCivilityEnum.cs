/*
 * Customer titles, each tagged with a Localized key equal to its own member name. Zero is
 * NotSpecified.
 */
using Velvivio.Toolkit.Attributes;

namespace Velvivio.Model.Customer.Civility
{
    public enum CustomerCivilityEnum
    {
        [Localized("NotSpecified")] NotSpecified = 0,
        [Localized("Mr")] Mr = 1,
        [Localized("Ms")] Ms = 2,
        [Localized("Mrs")] Mrs = 3,
        [Localized("MrAndMrs")] MrAndMrs = 4,
    }
}
