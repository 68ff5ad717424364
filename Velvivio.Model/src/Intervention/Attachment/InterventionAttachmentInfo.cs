/*
 * Holds an intervention attachment's identity and display data, and turns it into two outgoing
 * shapes: a JSON request body and a flat raw row keyed by string ids. Whether the create or the
 * update body is built depends on a flag from the caller. The two ids are fixed at construction,
 * while Name and FileExtension can still be set. Update returns a new copy with a different name
 * and leaves this instance unchanged.
 */
using System;
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.Intervention.Attachment.Json;
using Velvivio.Model.Intervention.Raw;

namespace Velvivio.Model.Intervention.Attachment
{
    public class InterventionAttachmentInfo : IInterventionAttachmentInfo
    {
        public InterventionAttachmentInfo(Guid attachmentId, Guid interventionId, string name, string fileExtension)
        {
            AttachmentId = attachmentId;
            InterventionId = interventionId;
            Name = name;
            FileExtension = fileExtension;
        }

        public Guid AttachmentId { get; }
        public Guid InterventionId { get; }
        public string Name { get; set; }
        public string FileExtension { get; set; }
        /// <summary>
        /// This is recomputed from the current extension on every read, so assigning FileExtension
        /// also changes the reported type.
        /// </summary>
        public FileTypeEnum FileType => FileTypeHelper.ToEnum(FileExtension);

        public IInterventionAttachmentInfo Update(string name)
        {
            return new InterventionAttachmentInfo(AttachmentId, InterventionId, name, FileExtension);
        }

        public string ToJson(bool isCreate, byte[] content)
        {
            // A false flag picks the update body, which omits the id and the extension.
            if (!isCreate)
                return InterventionAttachmentUpdateJson.ToJson(this, content);

            return InterventionAttachmentCreateJson.ToJson(this, content);
        }

        public InterventionAttachmentRaw ToRaw()
        {
            return new InterventionAttachmentRaw
            {
                Id = AttachmentId.ToString(),
                InterventionId = InterventionId.ToString(),
                FileExtension = FileExtension,
                Name = Name
            };
        }
    }
}
