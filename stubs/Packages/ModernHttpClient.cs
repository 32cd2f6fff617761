// Replacement for the modernhttpclient package, which no registry here serves: NativeMessageHandler
// hands requests to the platform's own HTTP stack, which here is .NET's HttpClientHandler. Like the
// native stacks, it unpacks gzip and deflate responses by itself.
using System.Net;
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        public NativeMessageHandler()
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
        }
    }
}
