using System;

namespace DalneLia.LandeVan.Validator
{
    public static class UriValidater
    {
        public static bool IsHttpOrHttps(string value, out Uri uri)
        {
            return Uri.TryCreate(value, UriKind.Absolute, out uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
