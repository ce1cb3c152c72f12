// Stand-in for the hidden-strings table (README): it decodes nothing and returns the id as text.
namespace Resources2
{
    internal static class ResourceIds
    {
        internal static string GetString(int id)
        {
            return id.ToString();
        }
    }
}
