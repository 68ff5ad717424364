/*
 * Holds the details of a file attached to a customer's equipment item and turns them into two
 * outgoing shapes: a JSON payload that carries the file bytes, and a raw record whose ids are
 * strings. The three ids are fixed when the object is built, while Name and FileExtension can be
 * changed later. FileType is worked out again from FileExtension on every read.
 */
using System;

using Velvivio.Model.Customer.Equipment.Json;
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.Customer.Raw;

namespace Velvivio.Model.Customer.Equipment
{
    public class CustomerEquipmentAttachmentInfo : ICustomerEquipmentAttachmentInfo
    {
        public CustomerEquipmentAttachmentInfo(Guid id,
                                               Guid clientId,
                                               Guid equipmentId,
                                               string name,
                                               string fileExtension)
        {
            Id = id;
            ClientId = clientId;
            EquipmentId = equipmentId;
            Name = name;
            FileExtension = fileExtension;
        }

        public Guid Id { get; }

        public Guid ClientId { get; }

        public Guid EquipmentId { get; }

        public string Name { get; set; }

        public string FileExtension { get; set; }

        /// <summary>
        /// Nothing is cached here, so FileType follows any later change to FileExtension.
        /// </summary>
        public FileTypeEnum FileType => FileTypeHelper.ToEnum(FileExtension);

        /// <summary>
        /// The object never holds the file bytes. The caller passes them in when serializing, and
        /// CustomerEquipmentAttachmentJson.ToJson encodes them as Base64.
        /// </summary>
        public string ToJson(byte[] content) => CustomerEquipmentAttachmentJson.ToJson(this, content);

        /// <summary>
        /// The raw record has neither the file content nor the derived FileType, only the ids as
        /// text plus the name and extension.
        /// </summary>
        public CustomerEquipmentAttachmentInfoRaw ToRaw() =>
            new CustomerEquipmentAttachmentInfoRaw
            {
                Id = Id.ToString(),
                ClientId = ClientId.ToString(),
                EquipmentId = EquipmentId.ToString(),
                Name = Name,
                FileExtension = FileExtension
            };
    }
}
