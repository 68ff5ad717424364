/*
 * Records a validation: At is when, By is the validating user's id, plus names and a raw form.
 */
using System;
using Velvivio.Model.Validator.Raw;

namespace Velvivio.Model.Validator
{
    public interface IValidatorSummary
    {
        DateTime At { get; }
        Guid By { get; }
        string Firstname { get; }
        string Lastname { get; }
        string Fullname { get; }

        ValidatorSummaryRaw ToRaw();
    }
}
