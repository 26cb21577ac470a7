/*
 * Describes one telemetry event as a data contract. It holds the common fields, the machine fields
 * that DataReportHelper copies in, and three subclasses that each add one string. Some members are
 * computed rather than stored, so what serializes is not always what was assigned.
 */
using System;
using System.Runtime.Serialization;

namespace Slogan
{
    [DataContract]
    public class Reqevent
    {
        public const int BaseAppId = 2028301;
        public const int APPID = 20283;
        private string _eventTag;
        private string _eventID="";
        private string _eventTime="";
        private string _access="";
        private string _appVersion="";
        private int _appId;
        private int _channel_id;

        /// <summary>
        /// DataReportHelper never sets duration or eventCount, so both serialize as 0.
        /// </summary>
        [DataMember(IsRequired = false)]
        public long duration
        {
            get;
            set;
        }

        [DataMember(IsRequired = false)]
        public int eventCount
        {
            get;
            set;
        }
        [DataMember(IsRequired = false)]
        public string eventID
        {
            get { return _eventID; }
            set { _eventID = value; }
        }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string eventTag
        {
            // Computed on every read from eventID's first character: that character's code minus
            // 65, the code of 'A', is added to BaseAppId. For "H003", 'H' is 72, so 72 - 65 = 7
            // and the tag is 2028308. Assigning a value does not change what the getter returns.
            // An empty or null ID gives an empty string.
            get
            {
                if (!string.IsNullOrEmpty(eventID))
                {
                    string sfc = eventID.Substring(0, 1);
                    int ZL = Convert.ToChar(sfc) - 65;
                    return (BaseAppId + ZL).ToString();
                }
                else
                {
                    return "";
                }
            }
            set { _eventTag = value; }
        }

        [DataMember(IsRequired = false)]
        public string eventTime
        {
            get { return _eventTime; }
            set { _eventTime = value; }
        }

        [DataMember(IsRequired = false)]
        public string access
        {
            get { return _access; }
            set { _access = value; }
        }

        [DataMember(IsRequired = false)]
        public string appVersion
        {
            get { return _appVersion; }
            set { _appVersion = value; }
        }

        /// <summary>
        /// Always reads as APPID. The setter ignores its value and stores APPID, so incoming JSON
        /// cannot change this member.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int appId
        {
            get { return APPID; }
            set { _appId = APPID; }
        }

        [DataMember(IsRequired = false)]
        public int channel_id
        {
            get { return _channel_id; }
            set { _channel_id = value; }
        }
        [DataMember(IsRequired=false)]
        public string PC_deviceId
        {
            get;
            set;
        }
        [DataMember(IsRequired=false)]
        public string pcvendor
        {
            get;
            set;
        }
        [DataMember(IsRequired=false)]
        public string PCOsVersion
        {
            get;
            set;
        }
         [DataMember(IsRequired=false)]
        public string clientVerion
        {
            get;
            set;
        }
          [DataMember(IsRequired=false)]
        public string region
        {
            get;
            set;
        }
        [DataMember(IsRequired=false)]
        public string phoneId
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Each subclass keeps the contract name Reqevent and adds one string member to the serialized
    /// event.
    /// </summary>
    [DataContract(Name="Reqevent")]
   public class SubReqEvent01 : Reqevent
    {
       [DataMember(IsRequired=false)]
        public string usedTime
        {
            get;
            set;
        }
    }
   [DataContract(Name = "Reqevent")]
    public class SubReqEvent02 : Reqevent
    {
        [DataMember(IsRequired = false)]
        public string ConState
        {
            get;
            set;
        }
    }
   [DataContract(Name = "Reqevent")]
   public class SubReqEvent03 : Reqevent
   {
       [DataMember(IsRequired=false)]
        public string durition
        {
            get;
            set;
        }
   }
}
