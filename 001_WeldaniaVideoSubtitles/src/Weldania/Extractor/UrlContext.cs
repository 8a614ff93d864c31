using System;

namespace Weldania.Extractor
{
    public enum RequestMode
    {
        GET,
        POST
    }

    /// <summary>
    /// An address and the way it is requested.
    /// </summary>
    public class UrlContext
    {
        public UrlContext(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; set; }

        public RequestMode RequestMode { get; set; }
    }
}
