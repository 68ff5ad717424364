// Stand-in for 001's MailService (a send intent to the mail app): the mail and its attachments are written under the data folder's mail/ and printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Velvivio.Host.Platform;
using Velvivio.Model.File;
using Velvivio.Service.Mail;

namespace Velvivio.Host.Services
{
    public class MailServiceHost : IMailService
    {
        public MailResult ComposeMail(IEnumerable<IFileStream> fileStreams, string[] recipients, string subject, string messageBody)
        {
            try
            {
                var folder = HostFolders.Folder(Path.Combine("mail", DateTime.Now.ToString("yyyyMMdd-HHmmss-fff")));
                var attachments = new List<string>();
                foreach (var fileStream in fileStreams ?? Enumerable.Empty<IFileStream>())
                {
                    try
                    {
                        var path = Path.Combine(folder, Path.GetFileName(fileStream.Name));
                        using (var file = File.Create(path))
                        {
                            fileStream.Stream.Position = 0;
                            fileStream.Stream.CopyTo(file);
                            fileStream.Stream.Close();
                        }
                        attachments.Add(path);
                    }
                    catch (Exception)
                    {
                        // One attachment that cannot be written stops the mail, as on the phone.
                        return MailResult.CannotSend;
                    }
                }

                var to = (recipients ?? Array.Empty<string>()).Select(r => r?.Trim()).Where(r => !string.IsNullOrEmpty(r)).ToArray();
                var message = new StringBuilder()
                    .AppendLine($"To: {string.Join(", ", to)}")
                    .AppendLine($"Subject: {subject}")
                    .AppendLine()
                    .AppendLine(messageBody)
                    .AppendLine()
                    .AppendLine($"Attachments: {string.Join(", ", attachments.Select(Path.GetFileName))}");
                File.WriteAllText(Path.Combine(folder, "message.txt"), message.ToString());

                Console.WriteLine($"[mail] {string.Join(", ", to)}: {subject} ({attachments.Count} attachment{(attachments.Count == 1 ? string.Empty : "s")}) -> {folder}");
                return MailResult.Sent;
            }
            catch (Exception)
            {
                return MailResult.NotSupported;
            }
        }
    }
}
