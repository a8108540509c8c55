using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Briretec.Mos.Tests.Devices.Runtime;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Tests.Server
{
    /// <summary>
    /// A temporary folder that the server and its reset tool are installed to, as they are run: the
    /// two programs, the libraries beside them and the shipped server.ini with a free port. Each
    /// program runs as its own process there, so its folder is its base directory.
    /// </summary>
    internal sealed class MonServerFolder : IDisposable
    {
        private const string ServerName = "Briretec.Mos.Server";
        private const string ToolName = "Briretec.Mos.Tools.ResetAdminPassword";
        private const int SIGTERM = 15;
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        private readonly StringBuilder _serverOutput = new StringBuilder();
        private Process _server;

        public MonServerFolder()
        {
            Folder = Directory.CreateTempSubdirectory("mos-server-").FullName;
            Port = MonDeviceRuntimeRun.FreeTcpPort();

            // The test's output holds both programs with all they use. The programs themselves are
            // copied, as a program's folder is the one its file is in; the rest is linked.
            var source = AppContext.BaseDirectory;
            foreach (var entry in new DirectoryInfo(source).EnumerateFileSystemInfos())
            {
                var target = Path.Combine(Folder, entry.Name);
                if (entry.Name == "server.ini" || entry.Name == "logs" || entry.Name == "data")
                    continue;
                if (entry.Name.StartsWith(ServerName + ".") || entry.Name.StartsWith(ToolName + "."))
                    File.Copy(entry.FullName, target);
                else if (entry is DirectoryInfo)
                    Directory.CreateSymbolicLink(target, entry.FullName);
                else
                    File.CreateSymbolicLink(target, entry.FullName);
            }

            var ini = File.ReadAllLines(Path.Combine(source, "server.ini"))
                .Select(l => l.StartsWith("port=") ? "port=" + Port : l);
            File.WriteAllLines(IniPath, ini);
        }

        public string Folder { get; }

        public int Port { get; }

        public string IniPath => Path.Combine(Folder, "server.ini");

        public string DataFilePath => Path.Combine(Folder, "data", "mosdata.dat");

        /// <summary>
        /// Starts the server and waits until it answers on its port.
        /// </summary>
        public void Start()
        {
            _serverOutput.Clear();
            _server = StartProgram(ServerName, false);
            _server.OutputDataReceived += (s, e) => { lock (_serverOutput) _serverOutput.AppendLine(e.Data); };
            _server.ErrorDataReceived += (s, e) => { lock (_serverOutput) _serverOutput.AppendLine(e.Data); };
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();

            var deadline = DateTime.UtcNow + Timeout;
            while (!IsListening())
            {
                if (_server.HasExited || DateTime.UtcNow > deadline)
                {
                    Kill();
                    throw new InvalidOperationException("The server did not start: " + ServerOutput);
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Stops the server as the system does, by SIGTERM, and waits until it has ended.
        /// </summary>
        public void Stop()
        {
            if (_server == null)
                return;

            kill(_server.Id, SIGTERM);
            if (!_server.WaitForExit(Timeout))
            {
                Kill();
                throw new TimeoutException("The server did not stop in time: " + ServerOutput);
            }
            _server.WaitForExit();
            var exitCode = _server.ExitCode;
            _server.Dispose();
            _server = null;
            if (exitCode != 0)
                throw new InvalidOperationException($"The server ended with {exitCode}: " + ServerOutput);
        }

        /// <summary>
        /// Runs the reset tool with the given answer as its input and returns what it wrote.
        /// </summary>
        public string RunResetTool(string input)
        {
            using (var tool = StartProgram(ToolName, true))
            {
                tool.StandardInput.Write(input);
                tool.StandardInput.Close();
                var output = tool.StandardOutput.ReadToEndAsync();
                if (!tool.WaitForExit(Timeout))
                {
                    tool.Kill();
                    throw new TimeoutException("The reset tool did not end in time");
                }
                return output.Result;
            }
        }

        public HttpStatusCode PostTest(string user, string password)
        {
            return Post("test", user, password, out _);
        }

        /// <summary>
        /// POSTs to an action of the API over HTTPS with basic auth; the certificate is the
        /// server's own, made on its first start.
        /// </summary>
        public HttpStatusCode Post(string action, string user, string password, out string content)
        {
            var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
            };
            using (var client = new HttpClient(handler))
            {
                var request = new HttpRequestMessage(HttpMethod.Post, $"https://127.0.0.1:{Port}/api/{action}");
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
                using (var response = client.SendAsync(request).GetAwaiter().GetResult())
                {
                    content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    return response.StatusCode;
                }
            }
        }

        /// <summary>
        /// The stored administrator (the "admin" user of the first security section).
        /// </summary>
        public JObject ReadAdmin()
        {
            using (var connection = new SqliteConnection("Data Source=" + DataFilePath + ";Pooling=False"))
            {
                connection.Open();
                return FindAdmin(ReadSecuritySection(connection));
            }
        }

        public void Dispose()
        {
            try
            {
                Stop();
            }
            finally
            {
                Kill();
                Directory.Delete(Folder, true);
            }
        }

        public string ServerOutput
        {
            get
            {
                lock (_serverOutput)
                {
                    return _serverOutput.ToString();
                }
            }
        }

        private Process StartProgram(string name, bool redirectInput)
        {
            var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = Folder,
                RedirectStandardInput = redirectInput,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            info.ArgumentList.Add(Path.Combine(Folder, name + ".dll"));
            return Process.Start(info);
        }

        private void Kill()
        {
            if (_server == null)
                return;

            if (!_server.HasExited)
            {
                _server.Kill();
                _server.WaitForExit();
            }
            _server.Dispose();
            _server = null;
        }

        private static JObject ReadSecuritySection(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT json_data FROM tbl_buf_security WHERE section_index = 0";
                return JObject.Parse(Encoding.UTF8.GetString((byte[])command.ExecuteScalar()));
            }
        }

        private static JObject FindAdmin(JObject section)
        {
            return section["section"].Select(slot => (JObject)slot["data"])
                .Single(data => data["ID"]?.Value<string>() == "admin");
        }

        private bool IsListening()
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, Port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int sig);
    }
}
