/*
 * Static helpers that send a synchronous HTTP request and parse the whole response body as JSON.
 * Both POST overloads send a form-encoded string. The second appends raw image bytes after that
 * string and allows a longer timeout. The GET helper accepts gzip or deflate responses. Network
 * and JSON parse errors reach the caller, and each call blocks its thread until a response arrives
 * or the timeout expires.
 */
using System;
using System.IO;
using System.Json;
using System.Net;
using System.Text;

namespace CarWeiboClient
{
	public class NetLibrary
	{
		public NetLibrary ()
		{
		}
        /// <summary>
        /// datastr is sent exactly as given, as UTF-8 bytes, so it must already be form-encoded.
        /// The timeout is 30000 ms, which is 30 s.
        /// </summary>
        public static JsonValue PostData(string api,string datastr)
        {
            JsonValue result=null;

            try{
                byte[] data=Encoding.UTF8.GetBytes(datastr);
                HttpWebRequest request=(HttpWebRequest)WebRequest.Create(api);
                request.ContentType="application/x-www-form-urlencoded";
                request.Method="POST";
                request.ContentLength=data.Length;
                request.Timeout=30000;

                // The whole body is written before GetResponse is called, and its length matches
                // ContentLength.
                using(Stream outStream=request.GetRequestStream())
                {
                    outStream.Write(data, 0, data.Length);
                    using(HttpWebResponse response=(HttpWebResponse)request.GetResponse())
                    using(StreamReader reader=new StreamReader(response.GetResponseStream(), Encoding.Default))
                        result=JsonValue.Load(reader);
                }
            }
            catch(Exception){
                // Rethrows the error unchanged, so a value is returned only on success.
                throw;
            }
            return result;
        }

        public static JsonValue PostData(string api,string datastr, byte[] ImageData)
        {
            JsonValue result=null;

            try{
                byte[] data=Encoding.UTF8.GetBytes(datastr);
                HttpWebRequest request=(HttpWebRequest)WebRequest.Create(api);
                request.ContentType="application/x-www-form-urlencoded";
                request.Method="POST";
                // The image bytes follow the form bytes with no separator. For example, 20 form
                // bytes and a 5000-byte image make a 5020-byte body. ImageData must not be null.
                byte[] CombinedArr=new byte[data.Length+ImageData.Length];
                data.CopyTo(CombinedArr, 0);
                ImageData.CopyTo(CombinedArr, data.Length);
                // 120 s, four times the plain POST timeout.
                request.Timeout=120000;
                request.ContentLength=CombinedArr.Length;
                using(Stream outStream=request.GetRequestStream())
                {
                    outStream.Write(CombinedArr, 0, CombinedArr.Length);
                    using(HttpWebResponse response=(HttpWebResponse)request.GetResponse())
                    using(StreamReader reader=new StreamReader(response.GetResponseStream(), Encoding.Default))
                        result=JsonValue.Load(reader);
                }
            }
            catch(Exception){
                throw;
            }
            return result;
        }

        public static JsonValue GetData(string api)
        {
            JsonValue result=null;
            try{
                HttpWebRequest request=(HttpWebRequest)HttpWebRequest.Create(api);
                // Compressed responses are inflated before JSON parsing.
                request.AutomaticDecompression=DecompressionMethods.GZip | DecompressionMethods.Deflate;
                // 20 s.
                request.Timeout=20000;
                using(var response=(HttpWebResponse)request.GetResponse())
                {
                    // No encoding is given here, unlike the POST readers, which use
                    // Encoding.Default.
                    using(var stream=new StreamReader(response.GetResponseStream()))
                    {
                        result=JsonValue.Load(stream);
                    }
                }

            }catch(WebException e){
                throw e;
            }
            return result;
        }
	}
}
