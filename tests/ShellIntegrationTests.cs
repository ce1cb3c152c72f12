/*
 * Runs the shell integration program under mono in a temp folder and checks its exit codes and the
 * context-menu registry entry. Run copies only the executable, asserts that no Framework.dll sits
 * beside it, starts it with the given arguments and returns its exit code. EntryExists looks for a
 * command subkey under the WinContextMenu key path whose default value names FreeAllConverter.exe.
 */
using System;
using System.Diagnostics;
using System.IO;
using DVDVideoSoft.Utils;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class ShellIntegrationTests
    {
        const string Install = "0", Uninstall = "16", ProductId = "32";

        /// <summary>Runs ShellIntegration.exe alone in a folder, so the framework can come only from its embedded resource.</summary>
        static int Run(params string[] args)
        {
            string dir = Path.Combine(Path.GetTempPath(), "shellintegration-test");
            Directory.CreateDirectory(dir);
            // Any copy left from an earlier run is overwritten.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ShellIntegration.exe"),
                Path.Combine(dir, "ShellIntegration.exe"), true);
            // This guards the premise of the test: with Framework.dll on disk, the framework could
            // be loaded from there instead of from the resource.
            Assert.False(File.Exists(Path.Combine(dir, "Framework.dll")));
            var psi = new ProcessStartInfo("mono", "ShellIntegration.exe " + string.Join(" ", args))
            {
                WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true,
            };
            using (Process p = Process.Start(psi))
            {
                // Standard error is read to the end before waiting, so a full pipe cannot block
                // the child before it exits.
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        static bool EntryExists()
        {
            // A missing key gives null and false. Otherwise, the command's default value must
            // mention the converter's executable.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(new WinContextMenu(Programs.ID.FreeAllConverter).KeyPath + @"\command"))
                return key != null && ((string)key.GetValue("")).Contains("FreeAllConverter.exe");
        }

        [Fact]
        public void InstallThenUninstallWritesAndRemovesTheMenuEntry_WithTheFrameworkServedFromTheEmbeddedResource()
        {
            string id = ((int)Programs.ID.FreeAllConverter).ToString();
            Assert.Equal(0, Run(Install, ProductId, id));
            Assert.True(EntryExists());
            Assert.Equal(0, Run(Uninstall, ProductId, id));
            Assert.False(EntryExists());
        }

        [Theory]
        [InlineData(150, new[] { Install })]
        [InlineData(150, new[] { Install, ProductId })]
        [InlineData(160, new[] { ProductId, "2" })]
        [InlineData(110, new[] { Install, ProductId, "abc" })]
        [InlineData(120, new[] { Install, ProductId, "999" })]
        public void BadArgumentsGiveTheirErrorCodes(int expected, string[] args)
        {
            // Each row pairs an argument list with the exact exit code it must produce.
            Assert.Equal(expected, Run(args));
        }
    }
}
