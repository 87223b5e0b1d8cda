using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    /// <summary>
    /// One access event at a door, with who, which credential, whether it was accepted and when.
    /// </summary>
    public class Activity
    {
        public long Id { set; get; }

        // If deleted, both CTime & UTime will be different from that of Time in distinct ways.
        // Created seconds later than event.
        public DateTime CTime { set; get; }
        // Updated when deleted.
        public DateTime UTime { set; get; }
        
        // Badge #, Barcode, Passcode, Remote Unlock.
        public String CredentialValue { set; get; }
        // Badge #, Barcode typed value, Keypad(on local lcd, not typed in web), Remote Unlock-Web User (or app).
        public String CredentialLabel { set; get; }
        // Valid: 1
        // Not Valid: 0, 2, 3.
        // 0-Invalid badge(not found), 1-Badge in system, 2-Badge not linked to person, 
        // 3-Badge not authorized to door. As it sends event less than a minute after the delete,
        // it's assumed that we can pipe these all to domain or employee number "NoName".
        public Boolean CredentialValid { set; get; }
        // Only for Badge.
        // Note: Default to false for Remote Unlock.
        public Boolean IsBadge { set; get; }
        // Badge, Pin, Finger, Remote.
        public String CredentialType { set; get; }
        // Melravia unlock was string=OPEN, Schlage unlock was string=SET_UNLOCK
        public Boolean ToggleUnlock { set; get; }
        /// <summary>
        /// ToggleLock and ToggleUnlock are separate flags, so both may be false together.
        /// </summary>
        public Boolean ToggleLock { set; get; }

        /// <summary>
        /// AccessPointId, UserId and TenantId are non-nullable, so a missing value reads as zero.
        /// </summary>
        public long AccessPointId { set; get; }
        public long UserId { set; get; }
        public DateTime Time { set; get; }
        public String DisplayName { set; get; }
        public String AccessPointName { set; get; }
        public String BadgeResult { set; get; }
        public String EventType { set; get; }

        public long TenantId { set; get; }
        public String TimezoneId { set; get; }// Example: eastern, denver, boise, london, tokyo, sydney.
    }
}
