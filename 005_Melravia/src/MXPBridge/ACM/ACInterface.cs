/*
 * Declares how an access-control source returns its doors and user credentials and accepts text
 * commands.
 */
using System.Collections.Generic;
namespace MXPBridge.ACM
{
    public interface ACInterface
    {
        List<doorSrc> ACGetDoors(bool disconnectWhenDone);
        /// <summary>
        /// blockNum and moreUsers are passed by ref, so an implementation can update them while
        /// handing back usersPerBlock users per call.
        /// </summary>
        List<acmUser> ACUserCredentials(bool disconnectWhenDone, int usersPerBlock, ref int blockNum, ref bool moreUsers);
        bool ACSendCommand(string cmd, bool disconnectWhenDone);
    }
}
