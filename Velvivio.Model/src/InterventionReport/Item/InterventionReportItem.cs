/*
 * Holds one line of an intervention report in memory and converts it two ways. ToJson hands the
 * item to InterventionReportItemUpsertJson to build the outgoing request body. ToRaw flattens it
 * into an InterventionReportItemRaw cache row: Guids become strings, the type becomes its string
 * code, and each user or validator summary becomes JSON text. The short constructor chains to the
 * full one to make a new, empty line.
 */
using System;
using Velvivio.Model.InterventionReport.Item.Json;
using Velvivio.Model.InterventionReport.Item.Raw;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.UserSummary;
using Velvivio.Model.Validator;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Model.InterventionReport.Item
{
    public class InterventionReportItem : IInterventionReportItem
    {
        /// <summary>
        /// A new item gets a fresh Guid, line number 0 and the local current time. Its type is
        /// Unknown with Guid.Empty as the associated id, its designation is empty and its quantity
        /// is zero.
        /// </summary>
        public InterventionReportItem(Guid interventionReportId, IUserSummary creator, IUserSummary modifier, IValidatorSummary validator) : this(Guid.NewGuid(), interventionReportId, 0, DateTime.Now, new InterventionReportItemType(InterventionReportItemTypeEnum.Unknown, Guid.Empty), string.Empty, 0, creator, modifier, validator)
        {
        }

        public InterventionReportItem(Guid id, Guid interventionReportId, int lineNumber, DateTime date, IInterventionReportItemType type, string designation, float quantity, IUserSummary creator, IUserSummary modifier, IValidatorSummary validator)
        {
            Id = id;
            InterventionReportId = interventionReportId;
            LineNumber = lineNumber;
            Date = date;
            Type = type;
            Designation = designation;
            Quantity = quantity;
            Creator = creator;
            Modifier = modifier;
            Validator = validator;
        }

        public Guid Id { get; }
        public Guid InterventionReportId { get; }
        public int LineNumber { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// The reference cannot be replaced after construction. Every other descriptive field can
        /// be reassigned.
        /// </summary>
        public IInterventionReportItemType Type { get; }
        public string Designation { get; set; }
        public float Quantity { get; set; }
        public IUserSummary Creator { get; set; }
        public IUserSummary Modifier { get; set; }
        public IValidatorSummary Validator { get; set; }

        /// <summary>
        /// isCreate is passed straight through. The upsert serializer includes the validator only
        /// when it is true.
        /// </summary>
        public string ToJson(bool isCreate)
        {
            return InterventionReportItemUpsertJson.ToJson(this, isCreate);
        }

        public InterventionReportItemRaw ToRaw()
        {
            // A null ItemTypeAssocId is stored as an empty string, not null. An Unknown type is
            // stored as an empty string because AsString has no code for it. A null creator,
            // modifier or validator stays a null column.
            return new InterventionReportItemRaw
            {
                Id = Id.ToString(),
                InterventionReportId = InterventionReportId.ToString(),
                LineNumber = LineNumber,
                Date = Date.ToOffsetWithoutTimezone(),
                ItemType = Type.ItemType.AsString(),
                ItemTypeAssocId = Type.ItemTypeAssocId == null ? string.Empty : Type.ItemTypeAssocId.ToString(),
                Designation = Designation,
                Quantity = Quantity,
                Creator = Creator == null ? null : JsonConvert.SerializeObject(Creator.ToRaw()),
                Modifier = Modifier == null ? null : JsonConvert.SerializeObject(Modifier.ToRaw()),
                Validator = Validator == null ? null : JsonConvert.SerializeObject(Validator.ToRaw())
            };
        }
    }
}
