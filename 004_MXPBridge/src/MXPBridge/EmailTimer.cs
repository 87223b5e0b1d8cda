/*
 * Declares an empty class with no members, state or behavior.
 */
using System.Windows.Forms;

namespace MXPBridge
{
    class EmailTimer
    {
    }
}
