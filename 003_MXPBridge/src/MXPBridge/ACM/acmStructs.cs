/*
 * Plain value holders for access-control data: controller, door and reader descriptions, door
 * events, and user records. Every field is a public string, and each constructor copies its
 * arguments into the fields unchanged, with no parsing or checks.
 */
namespace MXPBridge.ACM
{
    /// <summary>
    /// Pairs the controller, door and reader ids with their display names, and keeps the door state
    /// and mode as text.
    /// </summary>
    public struct doorSrc
    {
        public string ctrlId;
        public string ctrlName;
        public string doorId;
        public string doorName;
        public string readId;
        public string readName;
        public string doorState;
        public string doorMode;

        public doorSrc(string ctrlId, string ctrlName, string doorId, string doorName, string readId, string readName, string doorState, string doorMode)
        {
            this.ctrlId = ctrlId;
            this.ctrlName = ctrlName;
            this.doorId = doorId;
            this.doorName = doorName;
            this.readId = readId;
            this.readName = readName;
            this.doorState = doorState;
            this.doorMode = doorMode;
        }
    };

    public struct AcmEvent
    {
        public string xpTime;
        public string doorId;
        public string doorRdrId;
        public string userId;
        public string eventName;
        public string eventType;
        public string message;
        public string isOpen;
        public string isLocked;
        public string badge;

        /// <summary>
        /// Parameters come in a different order from the fields: eventType and message come before
        /// eventName. Callers that pass arguments by position must follow this parameter order.
        /// </summary>
        public AcmEvent(string xpTime, string doorId, string doorRdrId, string userId, string eventType, string message, string eventName, string isOpen, string isLocked, string badge)
        {
            this.xpTime = xpTime;
            this.doorId = doorId;
            this.doorRdrId = doorRdrId;
            this.userId = userId;
            this.eventType = eventType;
            this.message = message;
            this.eventName = eventName;
            this.isOpen = isOpen;
            this.isLocked = isLocked;
            this.badge = badge;
        }

        /// <summary>
        /// Shows only the reader id, event type, message and event name. Time, door id, user, badge
        /// and the open/locked flags are left out; a null field shows as nothing between the
        /// parentheses.
        /// </summary>
        public override string ToString()
        {
            return "doorRdrId(" + doorRdrId + ") evntTyp(" + eventType + ") msg(" + message + ") evntNam(" + eventName + ")";
        }
    };

    /// <summary>
    /// Holds a user's initials, first and last name, id as text, and picture file name, all as
    /// given by the caller.
    /// </summary>
    public struct acmUser
    {
        public string idInitials;
        public string firstName;
        public string lastName;
        public string userIdString;
        public string picFile;

        public acmUser(string idInitials, string firstName, string lastName, string userIdString, string picFile)
        {
            this.idInitials = idInitials;
            this.firstName = firstName;
            this.lastName = lastName;
            this.userIdString = userIdString;
            this.picFile = picFile;
        }
    };
}
