using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GoogleApp_7._1_;
using WindowsPhone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GoogleApp.Tests
{
    /// <summary>
    /// Launches the app on the stand-in as example/ does, and keeps what the phone prints.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        /// <summary>
        /// The real console, kept so that Dispose can restore it.
        /// </summary>
        readonly TextWriter console = Console.Out;
        protected readonly StringWriter Output = new StringWriter();
        protected readonly App App;

        protected PhoneTest()
        {
            // Redirecting before the App is created puts everything printed during launch into
            // Output too.
            Console.SetOut(Output);
            App = new App();
            App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            // Draining the queue here means each test starts with MainPage already shown.
            Phone.RunUntilIdle();
        }

        public virtual void Dispose()
        {
            Console.SetOut(console);
        }

        /// <summary>
        /// Draining after each input lets the next assertion see every effect of that input,
        /// including queued callbacks and downloads.
        /// </summary>
        protected static void Do(Action input)
        {
            input();
            Phone.RunUntilIdle();
        }

        protected static T Named<T>(string name)
        {
            // An unknown name gives null for reference types; a control of another type throws
            // InvalidCastException.
            return (T)Phone.Page.FindName(name);
        }

        protected static void Search(string text)
        {
            Do(() => Phone.Type("txtSearch", text));
            Do(() => Phone.Tap("btnSearch"));
        }
    }

    /// <summary>
    /// An HTTP server on 127.0.0.1 that serves the given bytes by path and logs each request.
    /// </summary>
    public sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly List<string> Requests = new List<string>();
        public readonly string Root;

        public Server()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Root);
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        // Once Dispose closes the listener, GetContext throws, and the loop ends.
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // The loop runs on a pool thread while tests may read Requests.
                    lock (Requests)
                    {
                        Requests.Add(context.Request.Url.PathAndQuery);
                    }
                    byte[] body;
                    // AbsolutePath drops the query, so "/a?x=1" is served Files["/a"], while
                    // Requests keeps the query.
                    if (Files.TryGetValue(context.Request.Url.AbsolutePath, out body))
                    {
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            });
        }

        // A GIF of the given length: its signature, then padding.
        public static byte[] Gif(int length)
        {
            // Gif(10), for example, gives the 6 signature bytes followed by 4 zero bytes; a length
            // below 6 makes CopyTo throw.
            var bytes = new byte[length];
            "GIF89a"u8.CopyTo(bytes);
            return bytes;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
