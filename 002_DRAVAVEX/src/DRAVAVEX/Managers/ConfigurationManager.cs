namespace DRAVAVEX.Managers
{
    using System;

    /// <summary>
    /// Tells subscribers that the connection to the door controller at the given URI went up or
    /// down.
    /// </summary>
    public delegate void DoorControllerConnectedStateChange(Uri uri, bool connected);

}//End 'namespace DRAVAVEX.Managers'
