// Stand-in for the hidden-strings table (PLAN.md): it decodes nothing and returns the id as text.
namespace Resources2
{
    internal static class ResourceIds
    {
        internal static string GetString(int id)
        {
            return id.ToString();
        }

        internal static string OuYRpcCyf7(int id)
        {
            return GetString(id);
        }
    }
}
