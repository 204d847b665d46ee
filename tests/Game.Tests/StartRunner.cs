using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Game.Tests
{
    /// <summary>Runs the start (start/) as the program runs: a process fed typed lines on stdin.</summary>
    internal static class StartRunner
    {
        /// <summary>A new, empty data folder: one device.</summary>
        public static string NewDevice()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Where that line stands in the output, at or after a place (fails the test when it is missing).</summary>
        public static int At(string output, string line, int from = 0)
        {
            int index = output.IndexOf(line, from, StringComparison.Ordinal);
            Xunit.Assert.True(index >= 0, "missing after " + from + ": " + line);
            return index;
        }

        /// <summary>Changes a device's saved PlayerPrefs (values typed as the stand-in keeps them: "s:text", "i:12").</summary>
        public static void EditPrefs(string dataDir, Action<System.Text.Json.Nodes.JsonObject> edit)
        {
            string file = Path.Combine(dataDir, "PlayerPrefs.json");
            System.Text.Json.Nodes.JsonObject prefs = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file)).AsObject();
            edit(prefs);
            File.WriteAllText(file, prefs.ToJsonString());
        }

        /// <summary>A device's PlayerPrefs value of that key, as text (null when it has none).</summary>
        public static string Pref(string dataDir, string key)
        {
            using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(dataDir, "PlayerPrefs.json"))))
            {
                System.Text.Json.JsonElement value;
                return doc.RootElement.TryGetProperty(key, out value) ? value.GetString().Substring(2) : null;
            }
        }

        /// <summary>Runs the start on that data folder with the typed lines; returns what it printed.</summary>
        public static string Run(string dataDir, string input, params string[] options)
        {
            return Run(dataDir, input, null, options);
        }

        /// <summary>The same, with these environment variables set for the start's process.</summary>
        public static string Run(string dataDir, string input, System.Collections.Generic.IDictionary<string, string> environment, params string[] options)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.ArgumentList.Add(typeof(Start.Program).Assembly.Location);
            if (environment != null) foreach (var pair in environment) info.Environment[pair.Key] = pair.Value;
            info.ArgumentList.Add("--data");
            info.ArgumentList.Add(dataDir);
            foreach (string option in options) info.ArgumentList.Add(option);
            using (Process process = Process.Start(info))
            {
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                Task<string> errors = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(input);
                process.StandardInput.Close();
                if (!process.WaitForExit(180000))
                {
                    process.Kill(true);
                    throw new TimeoutException("the start did not finish:\n" + output.Result);
                }
                if (process.ExitCode != 0) throw new Exception("the start failed (" + process.ExitCode + "):\n" + errors.Result + output.Result);
                return output.Result + errors.Result;
            }
        }
    }
}
