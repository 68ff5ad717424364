/*
 * Read-only request description: type, URL and content text.
 */
namespace Velvivio.Toolkit.Http
{
		public interface IHttpClientInformation
		{
			string Type { get; }	
			
			string Url { get; }
			
			string Content { get; }
		}
}
