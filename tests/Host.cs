using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Server;
using Xunit;

namespace Tests
{
    /// <summary>In-process tests share the process-wide phone, so they run alone, one at a time.</summary>
    [CollectionDefinition("Phone", DisableParallelization = true)]
    public class PhoneCollection
    {
    }

    /// <summary>
    /// Runs an example program (examples/NAME) as a person does: on the phone stand-in against the
    /// server stand-in, typing commands. One server serves the whole test run.
    /// </summary>
    public static class Host
    {
        public static readonly StubServer Server = StubServer.Start();

        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", ".."));
        static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;

        /// <summary>
        /// For in-process tests (all in the "Phone" collection, which runs them one at a time): the
        /// phone stand-in on the given platform with a new Application as Application.Current.
        /// </summary>
        public static Xamarin.Forms.Application Phone(string platform)
        {
            Platform.Phone.Init(platform);
            NordaLix.Xamarin.PlatformUtilsAndroid.Activity = Platform.Phone.Activity;
            return new Xamarin.Forms.Application();
        }

        /// <summary>Answers the first screen, then the output of each command in turn.</summary>
        public static string[] Run(string example, string platform, params string[] commands)
        {
            return RunWith(example, new[] { platform, Path.GetTempFileName() }, commands);
        }

        /// <summary>
        /// The example's arguments: the platform, then its own after the server's URL (the properties
        /// file, an option).
        /// </summary>
        public static string[] RunWith(string example, string[] arguments, params string[] commands)
        {
            string dll = Path.Combine(Root, "examples", example, "bin", Configuration, "net10.0", example switch
            {
                "KidsCorner" => "KidsCornerHost",
                "GearTube" => "GearTubeExample",
                _ => "PritarioExample"
            } + ".dll");
            var start = new ProcessStartInfo("dotnet", new[] { "exec", dll, arguments[0], Server.Url }.Concat(arguments.Skip(1)))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using var process = Process.Start(start);
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            foreach (string command in commands)
            {
                process.StandardInput.WriteLine(command);
            }
            process.StandardInput.WriteLine("quit");
            string output = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(120000))
            {
                process.Kill(true);
            }
            var parts = ("\n" + output).Split("\n> ");
            return parts.Select((p, i) => i == 0 ? p : p.Substring(p.IndexOf('\n') + 1)).ToArray();
        }
    }
}
