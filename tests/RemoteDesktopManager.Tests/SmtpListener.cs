using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RemoteDesktopManager.Tests
{
    // A mail server on a free loopback port that takes every message and keeps its envelope recipient and content.
    public sealed class SmtpListener : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<KeyValuePair<string, string>> messages = new List<KeyValuePair<string, string>>();

        public SmtpListener()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        // Waits up to ten seconds for the given number of messages.
        public List<KeyValuePair<string, string>> Received(int count)
        {
            lock (messages)
            {
                var until = DateTime.UtcNow.AddSeconds(10);
                while (messages.Count < count && DateTime.UtcNow < until)
                {
                    Monitor.Wait(messages, 100);
                }
                return new List<KeyValuePair<string, string>>(messages);
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }

                using (client)
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    writer.WriteLine("220 localhost");
                    string recipient = null;
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var command = line.ToUpperInvariant();
                        if (command.StartsWith("RCPT TO:"))
                        {
                            recipient = line.Substring(8).Trim().Trim('<', '>');
                        }

                        if (command == "DATA")
                        {
                            writer.WriteLine("354 go ahead");
                            var data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                            {
                                data.AppendLine(line);
                            }
                            lock (messages)
                            {
                                messages.Add(new KeyValuePair<string, string>(recipient, data.ToString()));
                                Monitor.PulseAll(messages);
                            }
                            writer.WriteLine("250 queued");
                        }
                        else if (command == "QUIT")
                        {
                            writer.WriteLine("221 bye");
                            break;
                        }
                        else
                        {
                            writer.WriteLine("250 ok");
                        }
                    }
                }
            }
        }
    }
}
