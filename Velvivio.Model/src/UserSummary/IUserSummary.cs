/*
 * Compact user reference with an id and names, convertible to its raw record through ToRaw.
 */
using System;
using Velvivio.Model.UserSummary.Raw;

namespace Velvivio.Model.UserSummary
{
    public interface IUserSummary
    {
        Guid UserId { get; }
        string Firstname { get; }
        string Lastname { get; }
        string Fullname { get; }

        UserSummaryRaw ToRaw();
    }
}
