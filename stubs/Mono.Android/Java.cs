// Stand-in for the Java.Lang, Java.IO and Java.Net bindings of Mono.Android and for Android.Runtime:
// the Java base object, Java exceptions, JavaSystem, java.io.File, java.net.URL (served by HttpClient,
// reaching this machine only),
// and the attributes a Xamarin.Android app carries.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Java.Lang
{
    /// <summary>java.lang.Object: the base of every bound Java type.</summary>
    public class Object
    {
        // Xamarin boxes a primitive into a Java object where one is expected (View.Tag = position).
        public static implicit operator Object(int value) => new Boxed(value);

        sealed class Boxed : Object
        {
            readonly object value;
            public Boxed(object value) { this.value = value; }
            public override string ToString() => value.ToString();
            public override bool Equals(object obj) => obj is Boxed b && Equals(b.value, value);
            public override int GetHashCode() => value.GetHashCode();
        }
    }

    public interface ICharSequence { }

    public class Throwable : System.Exception
    {
        public Throwable(string message = null, System.Exception cause = null) : base(message, cause) { }
    }

    public class Exception : Throwable
    {
        public Exception(string message = null, System.Exception cause = null) : base(message, cause) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message = null, System.Exception cause = null) : base(message, cause) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message, System.Exception cause = null) : base(message, cause) { }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException(string message) : base(message) { }
    }

    public class OutOfMemoryError : Throwable { }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message, System.Exception cause = null) : base(message, cause) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    /// <summary>java.io.File: a path.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = path; }
        /// <summary>
        /// AbsolutePath returns the path exactly as given, even a relative one, whereas
        /// java.io.File resolves a relative path against the current directory.
        /// </summary>
        public string AbsolutePath { get; }
        public override string ToString() => AbsolutePath;
    }
}

namespace Java.Net
{
    /// <summary>java.net.URL; OpenConnection().InputStream fetches it with an HTTP GET.</summary>
    public class URL : Java.Lang.Object
    {
        readonly System.Uri uri;
        public URL(string spec)
        {
            if (!System.Uri.TryCreate(spec, UriKind.Absolute, out uri))
                throw new MalformedURLException("no protocol: " + spec);
        }
        public URLConnection OpenConnection() => new URLConnection(uri);
        public override string ToString() => uri.ToString();
    }

    /// <summary>The phone here reaches this machine only: a call to any other host fails as with no network.</summary>
    internal sealed class ThisMachineOnly : DelegatingHandler
    {
        public ThisMachineOnly() : base(new HttpClientHandler()) { }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
            => request.RequestUri.IsLoopback ? base.SendAsync(request, cancellationToken)
                : Task.FromException<HttpResponseMessage>(new HttpRequestException($"Unable to resolve host \"{request.RequestUri.Host}\""));
    }

    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message) : base(message) { }
    }

    public class URLConnection : Java.Lang.Object
    {
        internal static readonly HttpClient Http = new HttpClient(new ThisMachineOnly()) { Timeout = TimeSpan.FromSeconds(30) };
        readonly System.Uri uri;
        internal URLConnection(System.Uri uri) { this.uri = uri; }

        public Stream InputStream
        {
            get
            {
                HttpResponseMessage response;
                // The request runs synchronously through a handler that fails every host except
                // this machine, which surfaces as IOException, and no check is made of the calling
                // thread. Android reaches any host and throws NetworkOnMainThreadException for a
                // call made on the main thread.
                try { response = Http.GetAsync(uri).GetAwaiter().GetResult(); }
                catch (System.Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                { throw new Java.IO.IOException(e.Message, e); }
                if (!response.IsSuccessStatusCode) throw new Java.IO.FileNotFoundException(uri.ToString());
                return new MemoryStream(response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
            }
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
}
