/*
 * Sends HTTP GET and POST requests with a JSON content type and returns the whole response body as
 * a string. Both GET overloads refuse to run without a token, join the base url and queryParam,
 * and send an Authorization header built from a scheme word and the token. POST serializes any
 * object with Json.NET, optionally passes that JSON through a caller-supplied transform, and adds
 * the token and user agent only when they are given. The network check hands off to
 * NetworkInterfaceHelper.
 */
using System;
using System.IO;
using System.Net;

using DalneLia.Net;

using Flurl;

using Newtonsoft.Json;

namespace DalneLia.Network {
    public class Client : IClient {

        private const string _contentType = "application/json";
        private const string _authorizationHeader = "Authorization";
        private const string _authorizationbodyFomat = "JWT";

        public string Get(Url url, string queryParam, string token)
        {
            // An empty or null token throws WebException before any request is built, so this
            // overload can never send an unauthenticated GET.
            if (string.IsNullOrEmpty(token)) {
                throw new WebException("Does not get authorization.");
            }
            Url requestUrl = Url.Combine(url, queryParam);
            HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(requestUrl);
            httpReq.Method = "GET";
            // The header value is the scheme, a space and then the token. A token "abc" gives "JWT
            // abc".
            httpReq.Headers.Add(_authorizationHeader, string.Format("{0} {1}", _authorizationbodyFomat, token));
            httpReq.ContentType = _contentType;
            httpReq.PreAuthenticate = true;
            // HttpWebRequest.GetResponse throws WebException for error status codes, so only
            // successful bodies are returned.
            using (HttpWebResponse httpResp = (HttpWebResponse)httpReq.GetResponse()) {
                using (StreamReader streamRdr = new StreamReader(httpResp.GetResponseStream())) {
                    return streamRdr.ReadToEnd();
                }
            }
        }

        public bool IsNetworkAvailable(long minimumSpeed = 0)
        {
            return NetworkInterfaceHelper.IsNetworkAvailable(minimumSpeed);
        }

        public string Post(Url url, object postData, string token = "", string userAgent = "",
                           Func<string, string> serializedPostPropress = null)
        {
            string res = "";
            WebRequest httpReq = WebRequest.Create(url);
            httpReq.Method = "POST";
            httpReq.ContentType = _contentType;
            // Unlike Get, Post sends no Authorization header when the token is empty.
            if (!string.IsNullOrEmpty(token)) {
                httpReq.Headers.Add(_authorizationHeader, string.Format("{0} {1}", _authorizationbodyFomat, token));
            }

            if (!string.IsNullOrEmpty(userAgent)) {
                httpReq.Headers[HttpRequestHeader.UserAgent] = userAgent;
            }

            // Disposing the writer closes the request stream, and that must happen before
            // GetResponse is called below.
            using (StreamWriter sw = new StreamWriter(httpReq.GetRequestStream())) {
                var serializedPostData = JsonConvert.SerializeObject(postData);
                if (serializedPostPropress != null) {
                    // Whatever the transform returns replaces the Json.NET output and is written
                    // exactly as it is.
                    serializedPostData = serializedPostPropress?.Invoke(serializedPostData);
                }

                sw.Write(serializedPostData);
                sw.Flush();
            }

            using (HttpWebResponse httpResp = (HttpWebResponse)httpReq.GetResponse()) {
                using (StreamReader streamRdr = new StreamReader(httpResp.GetResponseStream())) {
                    res = streamRdr.ReadToEnd();
                }
            }

            return res;
        }

        public string Get(Url url, string queryParam, string token, string format)
        {
            if (string.IsNullOrEmpty(token)) {
                throw new WebException("Does not get authorization.");
            }
            Url requestUrl = Url.Combine(url, queryParam);
            HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(requestUrl);
            httpReq.Method = "GET";
            // The caller's format replaces the fixed "JWT" scheme. For example, "Bearer" and "abc"
            // give "Bearer abc".
            httpReq.Headers.Add(_authorizationHeader, string.Format("{0} {1}", format, token));
            httpReq.ContentType = _contentType;
            httpReq.PreAuthenticate = true;
            using (HttpWebResponse httpResp = (HttpWebResponse)httpReq.GetResponse()) {
                using (StreamReader streamRdr = new StreamReader(httpResp.GetResponseStream())) {
                    return streamRdr.ReadToEnd();
                }
            }
        }
    }
}
