/*
 * Test helper that starts the FreeAllConverter main window in this process and makes media inputs
 * with ffmpeg. Start can first delete the program's registry key and its Presets.xml, so a test
 * begins on default settings; Start(false) keeps both, which lets a test reopen the window on what
 * the last close saved. Make builds files from lavfi sources into one shared temp folder and
 * reuses any file already there, and Run starts a tool and returns what it printed to standard
 * output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DVDVideoSoft.Utils;
using FreeAllConverter;
using Microsoft.Win32;

namespace Tests
{
    /// <summary>Starts FreeAllConverter's main window as the program does, on fresh settings, and makes media files with ffmpeg.</summary>
    internal static class App
    {
        public static readonly string Key = Programs.GetRegKey("FreeAllConverter");
        /// <summary>
        /// One folder shared by every test and run, so inputs made once are reused rather than
        /// rebuilt.
        /// </summary>
        public static readonly string Media = Path.Combine(Path.GetTempPath(), "fac-media");

        public static Main Start(bool fresh = true)
        {
            if (fresh)
            {
                // Passing false means a key that does not exist is not an error.
                Registry.CurrentUser.DeleteSubKeyTree(Key, false);
                File.Delete(Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, "FreeAllConverter"), "Presets.xml"));
            }
            var main = new Main();
            main.Show();
            // One message pump after Show, so queued window messages are handled before a test
            // reads or changes the controls.
            Application.DoEvents();
            return main;
        }

        /// <summary>A file made by ffmpeg from lavfi sources, e.g. "sine=duration=2".</summary>
        public static string Make(string name, string args)
        {
            Directory.CreateDirectory(Media);
            string path = Path.Combine(Media, name);
            // The file name alone decides reuse: a later call with the same name but other
            // arguments gets the first file unchanged.
            if (!File.Exists(path))
                Run("ffmpeg", "-v error -y " + args + " \"" + path + "\"");
            return path;
        }

        public static string Tone(string name = "tone.wav") { return Make(name, "-f lavfi -i sine=frequency=440:duration=2"); }
        public static string Clip(string name = "clip.mp4") { return Make(name, "-f lavfi -i testsrc=duration=1:size=320x240:rate=25 -f lavfi -i sine=duration=1 -shortest -c:v mpeg4"); }

        /// <summary>
        /// The exit code is not checked, so a tool that fails shows up only as empty output or a
        /// missing file.
        /// </summary>
        public static string Run(string tool, string args)
        {
            var psi = new ProcessStartInfo(tool, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                // Standard output is read to its end before WaitForExit, so a full output pipe
                // cannot keep the child from exiting.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
