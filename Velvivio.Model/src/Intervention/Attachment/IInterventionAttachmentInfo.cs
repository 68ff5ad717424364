/*
 * A file attached to an intervention, with settable Name and FileExtension. Update takes a new
 * name and returns an IInterventionAttachmentInfo. No member holds the content, so ToJson takes
 * the file bytes and an isCreate flag.
 */
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.Intervention.Raw;

using System;

namespace Velvivio.Model.Intervention.Attachment
{
    public interface IInterventionAttachmentInfo
    {
        Guid AttachmentId { get; }

        Guid InterventionId { get; }

        string Name { get; set; }

        string FileExtension { get; set; }

        FileTypeEnum FileType { get; }

        IInterventionAttachmentInfo Update(string name);

        string ToJson(bool isCreate, byte[] content);

        InterventionAttachmentRaw ToRaw();
    }
}
