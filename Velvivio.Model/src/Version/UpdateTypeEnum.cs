/*
 * Update urgency levels; Mandatory is first, so it is the default.
 */
using Velvivio.Toolkit.Attributes;

namespace Velvivio.Model.Version
{
    public enum UpdateTypeEnum
    {
        Mandatory,
        Optional,
        NoUpdate
    }
}
