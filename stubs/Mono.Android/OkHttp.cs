// Stand-in for the OkHttp binding (Square.OkHttp3): calls go through System.Net.Http.HttpClient; a
// failed connection throws java.io.IOException as OkHttp does.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Square.OkHttp3
{
    public class OkHttpClient : Java.Lang.Object
    {
        /// <summary>
        /// The whole call, from connecting to reading the body, is cut off at 10 seconds. OkHttp's
        /// default 10-second limits apply to connecting, reading and writing each on its own.
        /// </summary>
        internal static readonly HttpClient Http = new HttpClient(new Java.Net.ThisMachineOnly()) { Timeout = TimeSpan.FromSeconds(10) };
        public ICall NewCall(Request request) => new Call(request);

        sealed class Call : Java.Lang.Object, ICall
        {
            readonly Request request;
            public Call(Request request) { this.request = request; }

            public async Task<Response> ExecuteAsync()
            {
                var message = new HttpRequestMessage(request.Body == null ? HttpMethod.Get : HttpMethod.Post, request.Url);
                if (request.Body != null)
                {
                    message.Content = new StringContent(request.Body.Content);
                    // The Content-Type header carries the media type exactly as given, whereas
                    // OkHttp adds "; charset=utf-8" to a media type that names no charset.
                    message.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(request.Body.ContentType.ToString());
                }
                try
                {
                    var response = await Http.SendAsync(message);
                    return new Response(new ResponseBody(await response.Content.ReadAsStringAsync()));
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                {
                    throw new Java.IO.IOException(e.Message, e);
                }
            }
        }
    }

    public interface ICall
    {
        Task<Response> ExecuteAsync();
    }

    public sealed class MediaType : Java.Lang.Object
    {
        readonly string text;
        MediaType(string text) { this.text = text; }
        public static MediaType Parse(string text) => new MediaType(text);
        public override string ToString() => text;
    }

    public sealed class RequestBody : Java.Lang.Object
    {
        internal readonly MediaType ContentType;
        internal readonly string Content;
        RequestBody(MediaType contentType, string content) { ContentType = contentType; Content = content; }
        public static RequestBody Create(MediaType contentType, string content) => new RequestBody(contentType, content);
    }

    public sealed class Request : Java.Lang.Object
    {
        internal string Url;
        internal RequestBody Body;

        public sealed class Builder : Java.Lang.Object
        {
            readonly Request request = new Request();
            public Builder Url(string url) { request.Url = url; return this; }
            public Builder Post(RequestBody body) { request.Body = body; return this; }
            public Request Build() => request;
        }
    }

    public sealed class Response : Java.Lang.Object
    {
        readonly ResponseBody body;
        internal Response(ResponseBody body) { this.body = body; }
        public ResponseBody Body() => body;
    }

    public sealed class ResponseBody : Java.Lang.Object
    {
        readonly string content;
        internal ResponseBody(string content) { this.content = content; }
        public Task<string> StringAsync() => Task.FromResult(content);
    }
}
