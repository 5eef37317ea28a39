/*
 * Returns true only when the address validates as http or https and a HEAD request to it gets a
 * response. A validation failure or any exception gives false.
 */
using System;

using DalneLia.LandeVan.Validator;

namespace DalneLia.Network {
    public static class NetworkHelper {
        public static bool CaHttpOrHttpsBeConnected(string uriToCheck)
        {
	        bool result = false;

            if (UriValidater.IsHttpOrHttps(uriToCheck, out Uri uri)) {
	            try {
		            System.Net.WebRequest webRequest = System.Net.WebRequest.Create(uri);
		            // HEAD asks for headers only, so no body is downloaded.
		            webRequest.Method = "HEAD";

		            // Get response  
		            webRequest.GetResponse().Dispose();
		            result = true;
	            }
	            catch {
		            /* ignored */
	            }
            }

	        return result;
        }
    }
}
