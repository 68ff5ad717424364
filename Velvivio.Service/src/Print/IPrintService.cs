/*
 * Prints a file supplied as an IFileStream, without returning a result.
 */
using Velvivio.Model.File;
  
namespace Velvivio.Service.Print
{
  public interface IPrintService
  {
    void Print(IFileStream fileStream);
  }
}
