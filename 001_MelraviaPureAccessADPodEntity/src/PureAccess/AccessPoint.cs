/*
 * Describes one access point as read from JSON.
 */
using Newtonsoft.Json;
using System;

namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    public class AccessPoint
    {
        /// <summary>
        /// The JSON key "Model" fills DeviceType, so GetDeviceCategory can be applied to it
        /// directly.
        /// </summary>
        [JsonProperty("Model")]
        public DeviceType DeviceType { set; get; }
        public String MacAddress { set; get; }
        public String OpenStatus { set; get; }
        public String LockStatus { set; get; }
        public Boolean IsConnected { set; get; }
        public String Name { set; get; }
        public Int64 Id { get; set; }
    }
}
