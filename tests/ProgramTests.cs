/*
 * Runs the built MarkDownTools program as a child process against a fresh temporary folder of
 * Markdown notes, then checks the files it writes under that folder's "out" directory. Each test
 * writes its inputs, calls Run (which asserts exit code 0) and reads the results back.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MarkDownTools.Tests
{
    public class ProgramTests
    {
        // Runs the built program from a folder of notes, answering its wait for Enter.
        private static void Run(string folder)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // The dll is loaded from the test's own output directory, while the working directory
            // points the program at the notes folder.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "MarkDownTools.dll"));
            using var process = Process.Start(start)!;
            process.StandardInput.WriteLine();
            // Draining output before WaitForExit keeps the child from blocking on a full output
            // pipe.
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
        }

        private static string NewFolder()
        {
            // A random name gives each test its own folder; nothing removes it afterwards.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void Documents_DatedLinkBecomesRelative()
        {
            string folder = NewFolder();
            File.WriteAllText(Path.Combine(folder, "2023-01-05.md"),
                "![a](2023-01-05.assets/pic.png)\n![b](img/other.png)\n");
            File.WriteAllText(Path.Combine(folder, "notes.md"), "![c](notes.assets/pic.png)\n");

            Run(folder);

            // Only the link into "2023-01-05.assets", the note's own name, becomes "./pic.png";
            // the "img/" link stays unchanged.
            Assert.Equal("![a](./pic.png)\n![b](img/other.png)\n",
                File.ReadAllText(Path.Combine(folder, "out", "2023-01-05", "2023-01-05.md")));
            Assert.Equal("![c](./pic.png)\n",
                File.ReadAllText(Path.Combine(folder, "out", "notes", "notes.md")));
        }

        [Fact]
        public void Images_CopiedAndReplacedOnRerun()
        {
            string folder = NewFolder();
            string assets = Path.Combine(folder, "2023-01-05.assets");
            Directory.CreateDirectory(assets);
            string copy = Path.Combine(folder, "out", "2023-01-05", "pic.png");

            File.WriteAllText(Path.Combine(assets, "pic.png"), "first");
            Run(folder);
            Assert.Equal("first", File.ReadAllText(copy));

            // The second run must overwrite the copy already in "out", not keep it.
            File.WriteAllText(Path.Combine(assets, "pic.png"), "second");
            Run(folder);
            Assert.Equal("second", File.ReadAllText(copy));
        }
    }
}
