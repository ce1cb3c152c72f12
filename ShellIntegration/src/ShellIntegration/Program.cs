using AssemblyResolver;

namespace ShellIntegration
{
    internal static class Program
    {
        // The loader is hooked before Run names any framework type.
        private static int Main()
        {
            EmbeddedAssemblyLoader.Initialize();
            return ShellMenuInstaller.Run();
        }
    }
}
