// Stand-in for the hidden-strings table (PLAN.md): it decodes nothing and returns the id as text.
namespace Strings
{
    internal static class Lookup
    {
        internal static string gXtXKrPnX(int id)
        {
            return id.ToString();
        }
    }
}
