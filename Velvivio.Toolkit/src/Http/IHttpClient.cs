/*
 * Abstraction over an HTTP client. The verb methods take a URI and a string body, and return an
 * IHttpResponseMessage or a stream. The setup members set authorization, origin, timeout and
 * accepted media types for later requests. It is disposable.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Velvivio.Toolkit;

namespace Velvivio.Toolkit.Http
{
		public interface IHttpClient : IDisposable
		{		
			Task<IHttpResponseMessage> PostAsync(string requestUri, string httpContent);
				
			Task<IHttpResponseMessage> PostCompressedAsync(string requestUri, string httpContent);

			Task<IHttpResponseMessage> PatchAsync(string requestUri, string httpContent);
			
			Task<IHttpResponseMessage> PutAsync(string requestUri, string httpContent);
			
			Task<IHttpResponseMessage> DeleteAsync(string requestUri, string httpContent);
			
			Task<IHttpResponseMessage> GetAsync(string requestUri);
			
			Task<Stream> GetStreamAsync(string requestUri);

			void SetAuthorization(string scheme, string parameter);						
			
			void SetOrigin(string origin);
			
			/// <summary>
			/// Write-only: callers can set the timeout but never read it back.
			/// </summary>
			TimeSpan Timeout { set; }

			void AddAccept(string mediaType);		
		}
}
