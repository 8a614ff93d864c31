// Stands in for the network between the program and its servers: the HTTP proxy that http_proxy names.
// Requests come in absolute form ("GET http://host:port/path?query HTTP/1.1"), which Mono's
// HttpListener refuses (400), so this reads HTTP/1.1 off a TcpListener itself. Each request is
// answered by the Handler registered for its host and path, or passed on when it is for a server on this
// machine that nothing here stands in for; CONNECT (https) is refused.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace StandInService
{
    public class Request
    {
        public string Method;
        public string Target;
        public Uri Url;
        public NameValueCollection Headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
        public NameValueCollection Query;
        /// <summary>
        /// The fields of an application/x-www-form-urlencoded body, else empty.
        /// </summary>
        public NameValueCollection Form = new NameValueCollection();
        public byte[] Body = new byte[0];
    }

    public class Reply
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body;

        public static Reply Text(string text, int status = 200)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(text ?? string.Empty) };
        }
    }

    public class HttpServer
    {
        readonly Dictionary<string, Handler> _routes = new Dictionary<string, Handler>(StringComparer.OrdinalIgnoreCase);
        TcpListener _listener;

        /// <summary>
        /// Routes a URL to the handler: by host and path, the port left out. A URL whose path ends
        /// in '/' also takes every path under it.
        /// </summary>
        public void Add(string url, Handler handler)
        {
            _routes[Key(new Uri(url))] = handler;
        }

        static string Key(Uri url)
        {
            return url.Host + url.AbsolutePath;
        }

        Handler Find(Uri url)
        {
            Handler handler;
            string key = Key(url);
            if (_routes.TryGetValue(key, out handler)) return handler;
            for (int i = key.LastIndexOf('/'); i > 0; i = key.LastIndexOf('/', i - 1))
            {
                if (_routes.TryGetValue(key.Substring(0, i + 1), out handler)) return handler;
            }
            return null;
        }

        public void Run(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            while (true)
            {
                TcpClient client = _listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(o => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    Request req = Read(stream);
                    if (req == null) return;
                    Reply reply;
                    if (req.Method == "CONNECT")
                    {
                        reply = Reply.Text("https is not served by the stand-in service", 403);
                    }
                    else
                    {
                        Handler handler = Find(req.Url);
                        if (handler == null && req.Url.IsLoopback)
                        {
                            Relay(stream, req);
                            Console.WriteLine("{0} {1} {2} -> relayed", DateTime.Now.ToString("HH:mm:ss"), req.Method, req.Target);
                            return;
                        }
                        reply = handler == null ? Reply.Text("no stand-in for " + req.Url, 404) : handler.Answer(req);
                    }
                    Write(stream, reply);
                    Console.WriteLine("{0} {1} {2} -> {3}", DateTime.Now.ToString("HH:mm:ss"), req.Method, req.Target, reply.Status);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    try
                    {
                        Write(stream, Reply.Text(ex.Message, 500));
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// A request for a server on this machine that nothing here stands in for (a video served
        /// locally, say) is passed on to it, as a proxy does, and its answer streamed back.
        /// </summary>
        static void Relay(NetworkStream stream, Request req)
        {
            using (TcpClient remote = new TcpClient(req.Url.Host, req.Url.Port))
            using (NetworkStream rs = remote.GetStream())
            {
                StringBuilder sb = new StringBuilder(req.Method + " " + req.Url.PathAndQuery + " HTTP/1.1\r\n");
                foreach (string h in req.Headers.AllKeys)
                {
                    if (!h.StartsWith("Proxy-", StringComparison.OrdinalIgnoreCase) && !h.Equals("Connection", StringComparison.OrdinalIgnoreCase)
                        && !h.Equals("Expect", StringComparison.OrdinalIgnoreCase))
                        sb.Append(h).Append(": ").Append(req.Headers[h]).Append("\r\n");
                }
                sb.Append("Connection: close\r\n\r\n");
                byte[] head = Encoding.ASCII.GetBytes(sb.ToString());
                rs.Write(head, 0, head.Length);
                rs.Write(req.Body, 0, req.Body.Length);
                rs.CopyTo(stream);
            }
        }

        static Request Read(NetworkStream stream)
        {
            string line = ReadLine(stream);
            if (string.IsNullOrEmpty(line)) return null;
            string[] parts = line.Split(' ');
            Request req = new Request { Method = parts[0].ToUpperInvariant() };
            for (string h = ReadLine(stream); !string.IsNullOrEmpty(h); h = ReadLine(stream))
            {
                int i = h.IndexOf(':');
                if (i > 0) req.Headers[h.Substring(0, i).Trim()] = h.Substring(i + 1).Trim();
            }
            string target = req.Target = parts.Length > 1 ? parts[1] : "/";
            if (req.Method == "CONNECT") return req;
            // Origin form ("/path"), as a client talking to this port directly sends it.
            req.Url = new Uri(target.StartsWith("/") ? "http://" + req.Headers["Host"] + target : target);
            req.Query = HttpUtility.ParseQueryString(req.Url.Query, Encoding.UTF8);
            int length;
            if (int.TryParse(req.Headers["Content-Length"], out length) && length > 0)
            {
                if (string.Equals(req.Headers["Expect"], "100-continue", StringComparison.OrdinalIgnoreCase))
                {
                    byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                    stream.Write(cont, 0, cont.Length);
                }
                req.Body = new byte[length];
                for (int read = 0, n; read < length; read += n)
                {
                    n = stream.Read(req.Body, read, length - read);
                    if (n == 0) throw new IOException("body cut short");
                }
                string type = req.Headers["Content-Type"] ?? string.Empty;
                if (type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                    req.Form = HttpUtility.ParseQueryString(Encoding.ASCII.GetString(req.Body), Encoding.UTF8);
            }
            return req;
        }

        static string ReadLine(NetworkStream stream)
        {
            StringBuilder sb = new StringBuilder();
            for (int b = stream.ReadByte(); b != -1 && b != '\n'; b = stream.ReadByte())
            {
                if (b != '\r') sb.Append((char)b);
            }
            return sb.ToString();
        }

        static void Write(NetworkStream stream, Reply reply)
        {
            byte[] body = reply.Body ?? new byte[0];
            string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n",
                reply.Status, reply.Status == 200 ? "OK" : "Error", reply.ContentType, body.Length);
            byte[] bhead = Encoding.ASCII.GetBytes(head);
            stream.Write(bhead, 0, bhead.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
