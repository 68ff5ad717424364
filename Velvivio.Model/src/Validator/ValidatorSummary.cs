/*
 * Immutable validation record holding when it happened and the validating user's Guid and names.
 * It can be built from a raw JSON record or from a time plus an IUser, and ToRaw converts it back
 * to the raw form.
 */
using Velvivio.Model.User;
using Velvivio.Model.Validator.Raw;
using Velvivio.Toolkit.Extensions;
using System;

namespace Velvivio.Model.Validator
{
    public class ValidatorSummary : IValidatorSummary
    {
        /// <summary>
        /// validator.At.DateTime keeps the clock reading but drops the offset, so At has Kind
        /// Unspecified. Guid.Parse throws on a null or malformed by value.
        /// </summary>
        public ValidatorSummary(ValidatorSummaryRaw validator) : this(validator.At.DateTime, Guid.Parse(validator.By), validator.Firstname, validator.Lastname)
        {

        }


        public ValidatorSummary(DateTime at, IUser user) : this(at, user.Id, user.Firstname, user.Lastname) { }


        private ValidatorSummary(DateTime at, Guid by, string firstname, string lastname)
        {
            At = at;
            By = by;
            Firstname = firstname;
            Lastname = lastname;
        }


        public DateTime At { get; }
        public Guid By { get; }
        public string Firstname { get; }
        public string Lastname { get; }

        public string Fullname => (Lastname + " " + Firstname).Trim();


        public ValidatorSummaryRaw ToRaw() => new ValidatorSummaryRaw()
        {
            At = At.ToOffsetWithoutTimezone(),
            By = By.ToString(),
            Firstname = Firstname,
            Lastname = Lastname,
        };
    }
}
