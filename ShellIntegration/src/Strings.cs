// Stand-in for the hidden-strings table (README): it decodes nothing and returns the id as text.
namespace Strings
{
    internal static class Lookup
    {
        internal static string GetString(int id)
        {
            return id.ToString();
        }
    }
}
