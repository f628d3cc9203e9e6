/*
 * Runs a one-connection SMTP server on a free loopback port and records what a client sends. The
 * constructor starts the listener and a background thread that accepts a single client, then
 * answers its commands line by line. RCPT addresses go into Recipients and the DATA body into
 * Data. Dispose stops the listener, which ends a thread still waiting to accept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PritaVel.Tests
{
    /// <summary>
    /// A loopback SMTP server for one test: it accepts every message and keeps recipients and data.
    /// </summary>
    public class SmtpListener : IDisposable
    {
        /// <summary>
        /// Port 0 asks the system for any free port, which Port reads back after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public SmtpListener()
        {
            _listener.Start();
            // A background thread does not keep the test process alive while it blocks on accept.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public List<string> Recipients { get; } = new List<string>();
        public string Data { get; private set; }

        private void Serve()
        {
            try
            {
                using (var client = _listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                    writer.WriteLine("220 localhost");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // For example, "rcpt TO:<a@b>" yields the verb "RCPT".
                        var verb = line.Split(' ')[0].ToUpperInvariant();
                        if (verb == "QUIT")
                        {
                            writer.WriteLine("221 bye");
                            return;
                        }
                        if (verb == "RCPT")
                        {
                            // Keeps the text after the first colon, so "RCPT TO:<a@b>" stores
                            // "<a@b>"; without a colon the whole line is stored.
                            Recipients.Add(line.Substring(line.IndexOf(':') + 1).Trim());
                        }
                        if (verb == "DATA")
                        {
                            writer.WriteLine("354 end with .");
                            var data = new StringBuilder();
                            // The lone "." that ends the body is not stored.
                            while ((line = reader.ReadLine()) != ".")
                            {
                                data.AppendLine(line);
                            }
                            Data = data.ToString();
                        }
                        // Every command except QUIT gets this reply, including the end of DATA.
                        writer.WriteLine("250 ok");
                    }
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
