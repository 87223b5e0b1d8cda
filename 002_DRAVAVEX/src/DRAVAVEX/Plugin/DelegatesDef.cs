/*
 * Declares the callback signature for an item id and its new status ids.
 */
namespace DRAVAVEX.Plugin
{
    internal delegate void StatusChangedDelegate(string itemId, string[] statusIds);
}
