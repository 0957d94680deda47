using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using OutlookAddInApp4LegalV._1._0._0;

namespace Tests
{
    /// <summary>
    /// The server stand-in (stubs/Server) started on a free loopback port, with the add-in's
    /// config pointed at it and signed in with its key. Log holds the lines it printed, one per
    /// request it received.
    /// </summary>
    public sealed class ServerStandIn : IDisposable
    {
        private readonly Process process;
        private readonly List<string> log = new List<string>();

        public ServerStandIn(params string[] options)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Key = "key-" + Guid.NewGuid().ToString("N");
            Url = "http://127.0.0.1:" + port + "/";
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "OutlookAddIn.slnx")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            string server = Path.Combine(root, "stubs", "Server", "bin", "Debug", "net48", "Server.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + server + "\" " + port + " --key " + Key + " " + string.Join(" ", options))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
            });
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (log) log.Add(e.Data); };
            process.BeginOutputReadLine();
            for (int i = 0; i < 200 && !Log.Any(line => line.StartsWith("Type on stdin")); i++)
            {
                Thread.Sleep(50);
            }

            XMLParser.ChangeXmlNode(ThisAddIn.pathConfigFile, "App4LegalURL", Url);
            XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", Key);
            ThisAddIn.userKey = Key;
            ThisAddIn.Stat = true;
        }

        public string Url { get; }
        public string Key { get; }

        public string[] Log
        {
            get { lock (log) return log.ToArray(); }
        }

        /// <summary>
        /// The log once the server has printed all it received so far: it answers a typed "help"
        /// after those lines.
        /// </summary>
        public string[] LogSoFar()
        {
            int answers = Log.Count(line => line.StartsWith("commands: "));
            Type("help");
            for (int i = 0; i < 200 && Log.Count(line => line.StartsWith("commands: ")) == answers; i++)
            {
                Thread.Sleep(50);
            }
            return Log;
        }

        /// <summary>A line typed on the server's input.</summary>
        public void Type(string line)
        {
            process.StandardInput.WriteLine(line);
        }

        public void Dispose()
        {
            ThisAddIn.Stat = false;
            ThisAddIn.userKey = "";
            XMLParser.ChangeXmlNode(ThisAddIn.pathXMLFile, "App4LegalKey", "");
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.WaitForExit();
        }
    }
}
