/*
 * Listens over HTTP on the given prefix and, on its own thread, reads each request body as UTF-8,
 * raises it through MessageReceived and answers 200 with an empty body. Requests are handled one
 * at a time, so a slow handler holds up the next caller. Handlers run on the listener thread, not
 * the UI thread.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace BelriZo
{
    /// <summary>
    /// The local service: the body of each request, e.g. an incoming caller's number, is raised as a
    /// message and the request is answered 200.
    /// </summary>
    internal class LocalApiHost
    {
        private readonly HttpListener _listener = new HttpListener();

        public event Action<string>? MessageReceived;

        public LocalApiHost(string prefix)
        {
            _listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            _listener.Start();
            // Marked background so this thread does not keep the process alive after the window
            // closes.
            new Thread(Serve) { IsBackground = true, Name = "Local service" }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = _listener.GetContext();
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    MessageReceived?.Invoke(body);
                    context.Response.StatusCode = 200;
                    context.Response.Close();
                }
                catch (Exception e)
                {
                    // A failure while reading or in a handler is logged, and the loop goes on to
                    // wait for the next request.
                    AppContext.Log("Local service error", e.ToString());
                }
            }
        }
    }
}
