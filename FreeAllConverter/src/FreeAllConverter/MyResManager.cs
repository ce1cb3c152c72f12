namespace FreeAllConverter
{
    /// <summary>Looks up the app's strings by name.</summary>
    internal static class MyResManager
    {
        internal static string GetResString(string name)
        {
            return Strings.ResourceManager.GetString(name);
        }
    }
}
