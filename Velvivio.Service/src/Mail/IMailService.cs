/*
 * Composes a mail with file attachments and returns a MailResult of NotSupported, CannotSend or
 * Sent.
 */
using Velvivio.Model.File;
using System.Collections.Generic;
  
namespace Velvivio.Service.Mail
{
  public enum MailResult
  { 
    NotSupported,
    CannotSend,
    Sent
  }

  public interface IMailService
  {
    MailResult ComposeMail(IEnumerable<IFileStream> fileStreams, string[] recipients, string subject, string messageBody);
  }
}
