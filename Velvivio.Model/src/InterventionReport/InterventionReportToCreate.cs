/*
 * Describes a new intervention report, either created locally with an empty comment and not
 * validated, or rebuilt from a conflict payload, and turns it into a raw row. The raw row's report
 * number is always an empty string.
 */
using System;
using Velvivio.Model.InterventionReport.Json;
using Velvivio.Model.InterventionReport.Raw;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.InterventionReport
{
    public class InterventionReportToCreate : IInterventionReportToCreate
    {
        /// <summary>
        /// The short constructor sets the defaults: an empty comment and IsValidated false.
        /// </summary>
        public InterventionReportToCreate(Guid id, DateTime creationDate, Guid interventionId) : this(id, creationDate, interventionId, string.Empty, false)
        {
        }

        public InterventionReportToCreate(Guid id, DateTime creationDate, Guid interventionId, string comment, bool isValidated)
        {
            Id = id;
            CreationDate = creationDate;
            InterventionId = interventionId;
            Comment = comment;
            IsValidated = isValidated;
        }

        public Guid Id { get; }
        public DateTime CreationDate { get; }
        public Guid InterventionId { get; }
        public string Comment { get; }
        public bool IsValidated { get; }

        public InterventionReportRaw ToRaw()
        {
            return new InterventionReportRaw
            {
                Id = Id.ToString(),
                CreationDate = CreationDate.ToOffsetWithoutTimezone(),
                InterventionId = InterventionId.ToString(),
                InterventionReportNumber = string.Empty,
                Comment = Comment,
                IsValidated = IsValidated
            };
        }

        /// <summary>
        /// Guid.Parse throws on a null or malformed id. CreationDate.DateTime drops the offset and
        /// keeps the clock time, so 10:00+02:00 becomes 10:00 with an Unspecified kind, and ToRaw
        /// then converts that value again.
        /// </summary>
        public static InterventionReportToCreate FromConflict(InterventionReportConflictJson interventionReport)
        {
            var id = Guid.Parse(interventionReport.Id);
            var interventionId = Guid.Parse(interventionReport.InterventionId);
            return new InterventionReportToCreate(id, interventionReport.CreationDate.DateTime, interventionId, interventionReport.Comment, interventionReport.IsValidated);
        }
    }
}
