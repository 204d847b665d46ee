using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Game.Tests
{
    /// <summary>The game server stand-in (stubs/GameServer) on a free loopback port, with its own state folder.</summary>
    internal sealed class ServerRunner : IDisposable
    {
        private readonly Process m_Process;

        public string Address { get; private set; }
        public string StateDir { get; private set; }

        /// <summary>A server on a new state folder, or on the given one (a restart keeps the accounts); with a data folder,
        /// its static data, ad priority and sales come from there.</summary>
        public ServerRunner(string stateDir = null, string dataDir = null)
        {
            StateDir = stateDir ?? StartRunner.NewDevice();
            ProcessStartInfo info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
            foreach (string arg in new[] { "--port", "0", "--state", StateDir }) info.ArgumentList.Add(arg);
            if (dataDir != null) { info.ArgumentList.Add("--data"); info.ArgumentList.Add(dataDir); }
            m_Process = Process.Start(info);
            string line = m_Process.StandardOutput.ReadLine() ?? "";
            if (!line.StartsWith("listening on ")) throw new Exception("the server did not start: " + line + m_Process.StandardError.ReadToEnd());
            Address = line.Substring("listening on ".Length).Trim();
            m_Process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        }

        /// <summary>The content of the account's cloud document of that name (the only account the tests make).</summary>
        public JsonElement Document(string name)
        {
            string file = Directory.GetFiles(Path.Combine(StateDir, "accounts"), "*.json").Single();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                return doc.RootElement.GetProperty("Documents").GetProperty(name).GetProperty("Document").GetProperty("Content").Clone();
        }

        /// <summary>Changes the stored account (the only one) of a stopped server's state folder.</summary>
        public static void EditAccount(string stateDir, Func<string, string> edit)
        {
            string file = Directory.GetFiles(Path.Combine(stateDir, "accounts"), "*.json").Single();
            File.WriteAllText(file, edit(File.ReadAllText(file)));
        }

        public void Dispose()
        {
            if (!m_Process.HasExited) m_Process.Kill(true);
            m_Process.Dispose();
        }
    }
}
