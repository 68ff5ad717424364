/*
 * Holds a stored intervention report and writes it back as a raw row. All data is fixed at
 * construction except IsValidated, which Validate can only switch to true; nothing here clears it
 * again. Dates are converted with ToOffsetWithoutTimezone, and the nullable archive and reopen
 * dates stay null when they are absent.
 */
using System;
using Velvivio.Model.InterventionReport.Raw;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.InterventionReport
{
    public class InterventionReportModel : IInterventionReport
    {
        public InterventionReportModel(Guid interventionReportId, DateTime creationDate, Guid interventionId, string interventionReportNumber, string comment, bool isValidated, DateTime? archiveDate, DateTime? reopenDate)
        {
            Id = interventionReportId;
            CreationDate = creationDate;
            InterventionId = interventionId;
            InterventionReportNumber = interventionReportNumber;
            Comment = comment;
            IsValidated = isValidated;
            ArchiveDate = archiveDate;
            ReopenDate = reopenDate;
        }

        public Guid Id { get; }
        public DateTime CreationDate { get; }
        public Guid InterventionId { get; }
        /// <summary>
        /// Being private, the report number cannot be read by outside code; it only flows into the
        /// raw row.
        /// </summary>
        private string InterventionReportNumber { get; }
        public string Comment { get; }
        public bool IsValidated { get; private set; }
        public DateTime? ArchiveDate { get; }
        public DateTime? ReopenDate { get; }

        /// <summary>
        /// Calling this more than once is harmless, since it only ever sets the flag to true.
        /// </summary>
        public void Validate()
        {
            IsValidated = true;
        }

        public InterventionReportRaw ToRaw()
        {
            return new InterventionReportRaw
            {
                Id = Id.ToString(),
                CreationDate = CreationDate.ToOffsetWithoutTimezone(),
                InterventionId = InterventionId.ToString(),
                InterventionReportNumber = InterventionReportNumber,
                Comment = Comment,
                IsValidated = IsValidated,
                ArchiveDate = ArchiveDate?.ToOffsetWithoutTimezone(),
                ReopenDate = ReopenDate?.ToOffsetWithoutTimezone()
            };
        }
    }
}
