using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ScriptEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One game on a fresh host process: its own working folder (saves in save/, the wallpaper in
    /// Wallpaper/), the shipped data or a copy with the test's own start script, typed commands on
    /// standard input and the printed lines back.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly string Dir = Directory.CreateTempSubdirectory("game").FullName;
        string dataDir;
        /// The locale the host runs in (LC_ALL), or null for the machine's own.
        public string Locale;

        static string Built(string name) => Path.Combine(AppContext.BaseDirectory, name);

        /// Runs the host from `scene` with the commands; returns what it printed.
        public string Run(string scene, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", $"exec \"{Built("host.dll")}\" {scene}")
            {
                WorkingDirectory = Dir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            if (dataDir != null) start.Environment["GAME_DATA"] = dataDir;
            if (Locale != null) start.Environment["LC_ALL"] = Locale;
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", commands) + "\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output + error.Result;
        }

        /// Replaces the start script by one made of (command, args...) rows.
        public void Script(params string[][] commands)
        {
            if (dataDir == null)
            {
                dataDir = Path.Combine(Dir, "data");
                foreach (var file in Directory.GetFiles(Built("Resources"), "*", SearchOption.AllDirectories)
                             .Concat(Directory.GetFiles(Built("StreamingAssets"), "*", SearchOption.AllDirectories)))
                {
                    var copy = Path.Combine(dataDir, Path.GetRelativePath(AppContext.BaseDirectory, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
            }
            File.WriteAllBytes(Path.Combine(dataDir, "Resources/Scenario/scenario01.bytes"), Scenario(commands));
        }

        /// A scenario file as Engine reads it: count, offsets, then opcode and UTF-16 strings.
        public static byte[] Scenario(params string[][] commands)
        {
            var bodies = commands.Select(c =>
            {
                var stream = new MemoryStream();
                using (var writer = new BinaryWriter(stream, Encoding.Unicode))
                {
                    writer.Write((byte)Enum.Parse<CommandManager.Ids>(c[0]));
                    foreach (var arg in c.Skip(1)) writer.Write(arg);
                }
                return stream.ToArray();
            }).ToList();
            var file = new MemoryStream();
            using (var writer = new BinaryWriter(file))
            {
                writer.Write((short)bodies.Count);
                var offset = 2 + 4 * bodies.Count;
                foreach (var body in bodies)
                {
                    writer.Write(offset);
                    offset += body.Length;
                }
                foreach (var body in bodies) writer.Write(body);
            }
            return file.ToArray();
        }

        public static string[] C(params string[] row) => row;

        public void Dispose() => Directory.Delete(Dir, true);
    }
}
