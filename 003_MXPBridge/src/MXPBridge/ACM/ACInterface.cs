/*
 * Contract for fetching doors and user credentials in blocks, and for sending string commands.
 */
using System.Collections.Generic;

namespace MXPBridge.ACM
    {
    public interface ACInterface
        {
        List<doorSrc> ACGetDoors(bool disconnectWhenDone);
        /// <summary>
        /// Because blockNum and moreUsers are passed by ref, each call can update them for the
        /// caller's next block request.
        /// </summary>
        List<acmUser> ACUserCredentials(bool disconnectWhenDone, int usersPerBlock, ref int blockNum, ref bool moreUsers);
        List<acmUser> ACUserCredentialsQuick(bool disconnectWhenDone, int usersPerBlock, ref int blockNum, ref bool moreUsers);
        bool ACSendCommand(string cmd, bool disconnectWhenDone);
        }
    }
