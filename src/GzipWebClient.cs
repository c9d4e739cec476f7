using System;
using System.Net;

namespace CarWeiboClient
{
	/// <summary>
	/// A WebClient that accepts gzip and deflate replies and unpacks them.
	/// </summary>
	public class GzipWebClient : WebClient
	{
		protected override WebRequest GetWebRequest (Uri address)
		{
			HttpWebRequest request = (HttpWebRequest)base.GetWebRequest (address);
			request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			return request;
		}
	}
}
