namespace Velvivio.Droid.Services
{
    using AndroidX.Core.Content;
    using Velvivio.Model.File;
    using Velvivio.Service.Mail;
    using Velvivio.Toolkit.Extensions;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Xamarin.Essentials;
    using IOFile = Java.IO.File;

    /// <summary>
    /// Represents the implementation of <see cref="IMailService"/> for the Android platform
    /// </summary>
    public class MailService : IMailService
    {
        /// <inheritdoc />
        public MailResult ComposeMail(
            IEnumerable<IFileStream> fileStreams,
            string[] recipients,
            string subject,
            string messageBody)
        {
            try
            {
                // Attachments are written to the documents folder so the file provider can expose
                // them to the mail app.
                var root = CreateVelvivioDirectory(EnvironmentDroid.GetDocumentsFolder());
                var email = new Android.Content.Intent(Android.Content.Intent.ActionSendMultiple);
                var uris = new List<Android.OS.IParcelable>();

                foreach (var fileStream in fileStreams)
                {
                    try
                    {
                        // First write the stream as a file in the root directory.
                        var path = Path.Combine(root.AbsolutePath, fileStream.Name);

                        // Create truncates any existing file, so no trailing bytes of an older,
                        // longer one remain.
                        using (var fileOnDroid = File.Create(path))
                        {
                            // Rewinds each stream so a previously read stream is copied in full;
                            // the source stream is closed afterwards.
                            fileStream.Stream.Position = 0;
                            fileStream.Stream.CopyTo(fileOnDroid);
                            fileStream.Stream.Close();
                        }

                        // Create the IOFile and convert it to an Android Uri
                        var file = CreateFile(path);
                        // The authority must match the provider declared as package name plus
                        // ".fileprovider", or GetUriForFile throws.
                        uris.Add(FileProvider.GetUriForFile(Platform.CurrentActivity, Platform.CurrentActivity.ApplicationContext.PackageName + ".fileprovider", file));
                    }
                    catch (Exception)
                    {
                        // A single failed attachment aborts the whole mail with CannotSend; files
                        // already written stay on disk.
                        return MailResult.CannotSend;
                    }
                }

                // Trims recipients and drops blank ones so empty addresses never reach the mail
                // app.
                recipients = recipients.Select(x => x.TryTrim()).Where(r => !r.IsNullOrEmpty()).ToArray();

                email.PutParcelableArrayListExtra(Android.Content.Intent.ExtraStream, uris);
                email.PutExtra(Android.Content.Intent.ExtraSubject, subject);
                email.PutExtra(Android.Content.Intent.ExtraEmail, recipients);
                email.PutExtra(Android.Content.Intent.ExtraText, messageBody);
                email.SetType("text/plain");

                Platform.CurrentActivity.StartActivity(email);

                return MailResult.Sent;
            }
            catch (Exception)
            {
                // Any other failure, including no mail app to handle the intent, is reported as
                // NotSupported.
                return MailResult.NotSupported;
            }
        }

        /// <summary>
        /// Creates the root directory in the specified location
        /// </summary>
        /// <param name="root">The root directory in which the new directory is created</param>
        private static IOFile CreateVelvivioDirectory(string root)
        {
            var velvivioDirectory = new IOFile(root);
            // Mkdir creates only the last path segment; missing parent folders make it fail
            // silently.
            if (!velvivioDirectory.Exists())
            {
                velvivioDirectory.Mkdir();
            }

            return velvivioDirectory;
        }

        /// <summary>
        /// Creates a new file
        /// </summary>
        /// <param name="path">The path of the file to be created</param>
        private static IOFile CreateFile(string path)
        {
            return new IOFile(path);
        }
    }
}
