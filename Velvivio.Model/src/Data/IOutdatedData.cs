/*
 * Get returns a bool paired with a DateTime for one RequestType.
 */
using Velvivio.Model.Cache;

using System;

namespace Velvivio.Model.Data
{
    public interface IOutdatedData
    {
        Tuple<bool, DateTime> Get(RequestType requestType);
    }
}
