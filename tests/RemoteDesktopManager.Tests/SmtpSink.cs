using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace RemoteDesktopManager.Tests
{
    // A mail server on 127.0.0.1 that takes one message (SMTP, no authentication) and keeps its recipients and text.
    public sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public SmtpSink()
        {
            listener.Start();
            Received = Task.Run(() => Take());
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public List<string> Recipients { get; } = new List<string>();

        public Task<string> Received { get; }

        private string Take()
        {
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                var data = new StringBuilder();
                writer.WriteLine("220 localhost");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "DATA")
                    {
                        writer.WriteLine("354 go on");
                        while ((line = reader.ReadLine()) != null && line != ".")
                        {
                            data.AppendLine(line);
                        }
                    }
                    else if (verb == "RCPT")
                    {
                        Recipients.Add(line.Substring(line.IndexOf(':') + 1).Trim(' ', '<', '>'));
                    }
                    else if (verb == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }

                    writer.WriteLine("250 ok");
                }

                return data.ToString();
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
