/*
 * The wire shape of an attachment upload, using snake_case keys. ToJson fills it from the
 * attachment's details and puts the file bytes into content as Base64 text.
 */
using Newtonsoft.Json;
using System;

namespace Velvivio.Model.Customer.Equipment.Json
{
    public class CustomerEquipmentAttachmentJson
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("file_extension")]
        public string FileExtension { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        /// <summary>
        /// Convert.ToBase64String throws ArgumentNullException when content is null, and an empty
        /// array gives "". The output is 4 × ceil(n/3) characters long, so 10 bytes give 16.
        /// </summary>
        public static string ToJson(ICustomerEquipmentAttachmentInfo attachment, byte[] content)
        {
            var json = new CustomerEquipmentAttachmentJson()
            {
                Id = attachment.Id.ToString(),
                Name = attachment.Name,
                FileExtension = attachment.FileExtension,
                Content = Convert.ToBase64String(content)
            };

            return JsonConvert.SerializeObject(json);
        }
    }
}
