/*
 * Plain value types that carry access-control data: a door with its controller and reader, an
 * event reported for a door, and a user record. Every field is a string that the constructor
 * copies in directly, with no checks or conversion, so empty or null values pass through
 * unchanged.
 */
using System.Net.Sockets;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using System.Windows.Forms;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.EntityGenericEvents; // also supported in MIP SDK v2.2
namespace MXPBridge.ACM {
  /// <summary>
  /// Pairs a door with the controller and reader it belongs to, each by id and display name,
  /// together with the door's current state and mode text.
  /// </summary>
  public struct doorSrc {
    public doorSrc(string ctrlId, string ctrlName,string doorId,string doorName,string readId,string readName, string doorState, string doorMode) {
      this.ctrlId = ctrlId;
      this.ctrlName = ctrlName;
      this.doorId = doorId;
      this.doorName = doorName;
      this.readId = readId;
      this.readName = readName;
      this.doorState = doorState;
      this.doorMode = doorMode;
    }
    public string ctrlId;
    public string ctrlName;
    public string doorId;
    public string doorName;
    public string readId;
    public string readName;
    public string doorState;
    public string doorMode;
  }
  public struct AcmEvent {
    public AcmEvent(string xpTime, string doorId, string doorRdrId, string userId, string eventType, string message, string eventName, string isOpen, string isLocked, string badge) {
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
    /// Builds a short log text from only the reader id, event type, message and event name. Time,
    /// user, badge and the open and locked flags are left out.
    /// </summary>
    public override string ToString() {
      return "doorRdrId(" + doorRdrId + ") evntTyp(" + eventType + ") msg(" + message + ") evntNam(" + eventName + ")";
    }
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
  }
  /// <summary>
  /// Holds a user's initials, first and last name, id text and the name of a picture file.
  /// </summary>
  public struct acmUser {
    public acmUser(string idInitials, string firstName, string lastName, string userIdString,string picFile) {
      this.idInitials = idInitials;
      this.firstName = firstName;
      this.lastName = lastName;
      this.userIdString = userIdString;
      this.picFile = picFile;
    }
    public string idInitials;
    public string firstName;
    public string lastName;
    public string userIdString;
    public string picFile;
  }
}
