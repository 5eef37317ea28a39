using System;

using Flurl;

namespace DalneLia.Network {
    public interface IClient {
        /// <summary>
        /// GET時新增驗證標頭
        ///<para>
        /// Authorization string type is "JWT token"
        ///</para>
        /// </summary>
        /// <param name="url">https://hostname.url.com:3000 </param>
        /// <param name="queryParam">attend after url , start with "/", "uid/{user_id_value}"</param>
        /// <param name="token">Format = "JWT token"</param>
        string Get(Url url, string queryParam, string token);
        /// <summary>
        /// Post相關資訊。
        /// <para>ContentType設定為application/json</para>
        ///<para>
        /// Authorization string type is "JWT token"
        ///</para>
        /// Add request header token and content.
        /// </summary>
        /// <param name="userAgent"> Ex: Firefox/dd.dd.dd(Windows NT 10.0; Win64; x64)</param>
        /// <param name="serializedPostPropress">Custom serialized string</param>
        string Post(Url url, object postData, string token = "", string userAgent = "", Func<string, string> serializedPostPropress = null);

        /// <summary>
        /// 確認目前網路環境是否可用。
        /// </summary>
        bool IsNetworkAvailable(long minimumSpeed);

        /// <summary>
        /// GET時新增驗證標頭
        ///<para>
        /// Authorization string type is "XXX token" it up to format.
        ///</para>
        /// </summary>
        /// <param name="url">https://hostname.url.com:3000 </param>
        /// <param name="queryParam">attend after url , start with "/", "uid/{user_id_value}"</param>
        /// <param name="token">Format = "JWT token"</param>
        string Get(Url url, string queryParam, string token, string format);
    }

}
