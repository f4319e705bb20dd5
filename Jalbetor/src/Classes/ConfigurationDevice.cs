/*
 * Holds the network connection settings for one or two devices and converts them to and from JSON
 * through CoreLibrary's JsonSerializer. ConnectionConfig carries a connection type plus optional
 * Master and Slave entries, and a new instance starts as Single with both entries null. Lookups by
 * IP compare strings exactly against those entries. Connection stores an address, MAC, serial and
 * version string, with equality over the first three and a copy helper that duplicates every
 * stored value.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

using CoreLibrary.Utils;

using Jalbetor.Utils;

using JsonSerializer = CoreLibrary.Utils.JsonSerializer;


namespace Jalbetor.Classes
{
    #region ConnectionConfig

    [DataContract]
    public class ConnectionConfig
    {
        #region Constructors

        public ConnectionConfig()
        {
            // The parameterless constructor is also the one a deserializer can use, so fields
            // absent from the JSON keep these defaults.
            InternalReset();
        }

        #endregion

        #region Properties
        
        [DataMember]
        [JsonProperty("type")]
        public ConfigConnectionType Type { get; set; }

        [DataMember]
        [JsonProperty("master")]
        public Connection Master { get; set; }

        [DataMember]
        [JsonProperty("slave")]
        public Connection Slave { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// In Single mode only one entry counts: Master when it is set, otherwise Slave, so a Slave
        /// IP kept beside a Master is not reported there. Every other type checks both entries.
        /// </summary>
        public bool IsIpReserved(string ip)
        {
            if (Type != ConfigConnectionType.Single)
                return (Master != null && Master.IP == ip) || (Slave != null && Slave.IP == ip);
            else
            {
                if (Master != null)
                    return Master.IP == ip;

                return Slave != null && Slave.IP == ip;
            }
        }

        /// <summary>
        /// Master is checked first, so it wins when both entries share the IP; no match or two null
        /// entries give null.
        /// </summary>
        public Connection DeviceByIp(string ip)
        {
            if (Master != null && Master.IP == ip)
                return Master;

            if (Slave != null && Slave.IP == ip)
                return Slave;

            return null;
        }

        private void InternalReset()
        {
            Type = ConfigConnectionType.Single;
            Master = null;
            Slave = null;
        }


        public static ConnectionConfig Deserialize(string json)
        {
            return JsonSerializer.Deserialize<ConnectionConfig>(json);
        }

        public static string Serialize(ConnectionConfig data)
        {
            return JsonSerializer.Serialize(data);
        }

        #endregion
    }

    #endregion

    #region Connection

    [DataContract]
    public class Connection: IEquatable<Connection>
    {
        #region Data members

        [DataMember]
        public string IP { get; set; } = "";

        [DataMember]
        public string Mac { get; set; } = "";

        [DataMember]
        public string Serial { get; set; } = "";

        [DataMember]
        public string Version { get; set; } = "";

        #endregion

        #region Properties

        /// <summary>
        /// Version is read as "|"-separated fields and the fourth, trimmed, is returned; e.g.
        /// "a|b|c| 1.2 " gives "1.2". An empty Version or fewer than four fields give an empty
        /// string.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                if (String.IsNullOrEmpty(Version))
                    return "";

                string[] parts = Version.Split("|");
                if (parts.Length < 4)
                    return "";

                return parts[3].Trim();
            }
        }

        public bool IsOnline { get; set; } = false;

        #endregion

        #region Methods

        /// <summary>
        /// Version and IsOnline are ignored, so the same device reporting new firmware or going
        /// offline still compares equal.
        /// </summary>
        public bool Equals(Connection other)
        {
            if (other == null)
                return false;

            return IP == other.IP && Mac == other.Mac && Serial == other.Serial;
        }

        /// <summary>
        /// Returns a new instance that also carries the runtime IsOnline flag; a null source gives
        /// null.
        /// </summary>
        public static Connection Copy(Connection src)
        {
            if (src == null)
                return null;

            return new Connection()
            {
                IP = src.IP,
                Mac = src.Mac,
                Serial = src.Serial,
                Version = src.Version,
                IsOnline = src.IsOnline
            };
        }

        #endregion
    }

    #endregion
}
