/*
 * Empty parent id, given to the root server element.
 */
namespace DRAVAVEX.Plugin
{
    internal static class ParentId
    {
        internal const string Empty = "";
    }
}
