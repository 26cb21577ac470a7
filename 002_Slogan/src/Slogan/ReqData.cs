using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Slogan
{
    // The installer (003, SETUP) links this file for SubReqEvent04 and later; it has its own copies
    // of the classes up to SubReqEvent03.
#if !SETUP
    [DataContract]
    public class ReqData
    {
        [DataMember(IsRequired = false)]
        public Reqhead head { get; set; }
        [DataMember(IsRequired = false)]
        public ReqBody body { get; set; }
    }
    [DataContract]
    public class ReqBody
    {
        /// <summary>
        /// Events are written under the JSON key "ekv", not "_event".
        /// </summary>
        [DataMember(IsRequired = false, Name = "ekv")]
        public Reqevent[] _event { get; set; }
    }
    [DataContract]
    public class Reqhead
    {
        /// <summary>
        /// The string fields start as empty strings, so members the caller never sets serialize as
        /// "" rather than null.
        /// </summary>
        private string _imei = "";
        private string _model = "";
        private string _osVersion = "";
        private string _romVersion = "";
        private string _androidVersion = "";
        private string _sdkVersion = "";
        private string _appVersion = "";
        /// <summary>
        /// This value is what appId always reports, whatever is assigned to it.
        /// </summary>
        public const int APPID = 20283;
        private int _appId = 0;
        private string _channel = "";
        private string _ssoid = "";
        private string _access = "";
        private string _region = "";
        private string _brand = "";
        private string _duid = "";
        private string _ouid = "";
        private string _guid = "";
        [DataMember(IsRequired = false)]
        public string imei { get { return _imei; } set { _imei = value; } }
        [DataMember(IsRequired = false)]
        public string model { get { return _model; } set { _model = value; } }
        [DataMember(IsRequired = false)]
        public string osVersion { get { return _osVersion; } set { _osVersion = value; } }
        [DataMember(IsRequired = false)]
        public string romVersion { get { return _romVersion; } set { _romVersion = value; } }
        [DataMember(IsRequired = false)]
        public string androidVersion { get { return _androidVersion; } set { _androidVersion = value; } }
        [DataMember(IsRequired = false)]
        public string sdkVersion { get { return _sdkVersion; } set { _sdkVersion = value; } }
        [DataMember(IsRequired = false)]
        public string appVersion { get { return _appVersion; } set { _appVersion = value; } }
        /// <summary>
        /// The getter always returns APPID and the setter ignores its value, so a serialized head
        /// always carries 20283 and any incoming appId is discarded.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int appId { get { return APPID; } set { _appId = APPID; } }
        [DataMember(IsRequired = false)]
        public string channel { get { return _channel; } set { _channel = value; } }
        [DataMember(IsRequired = false)]
        public string ssoid { get { return _ssoid; } set { _ssoid = value; } }
        [DataMember(IsRequired = false)]
        public string access { get { return _access; } set { _access = value; } }
        [DataMember(IsRequired = false)]
        public string region { get { return _region; } set { _region = value; } }
        [DataMember(IsRequired = false)]
        public string brand { get { return _brand; } set { _brand = value; } }
        [DataMember(IsRequired = false)]
        public string duid { get { return _duid; } set { _duid = value; } }
        [DataMember(IsRequired = false)]
        public string ouid { get { return _ouid; } set { _ouid = value; } }
        [DataMember(IsRequired = false)]
        public string guid { get { return _guid; } set { _guid = value; } }
        [DataMember(IsRequired = false)]
        public long postTime { get; set; }
    }


    /// <summary>
    /// Every event subclass shares the contract name "Reqevent", so each one serializes under the
    /// base contract name and the subclasses differ only by their extra members.
    /// </summary>
    [DataContract(Name = "Reqevent")]
    public class SubReqEvent01 : Reqevent
    {
        [DataMember(IsRequired = false)]
        public string usedTime { get; set; }
    }

    [DataContract(Name = "Reqevent")]
    public class SubReqEvent02 : Reqevent
    {
        [DataMember(IsRequired = false)]
        public string ConState { get; set; }
    }

    [DataContract(Name = "Reqevent")]
    public class SubReqEvent03 : Reqevent
    {
        [DataMember(IsRequired = false)]
        public string durition { get; set; }
    }
#endif

    [DataContract(Name = "Reqevent")]
    public class SubReqEvent04 : Reqevent
    {
        [DataMember(IsRequired = false)]
        public string filecount { get; set; }

        [DataMember(IsRequired = false)]
        public string filetype { get; set; }
    }

    [DataContract(Name = "Reqevent")]
    public class SubReqEvent05 : Reqevent
    {
        [DataMember(IsRequired = false)]
        public string status { get; set; }
    }

    [DataContract(Name = "Reqevent")]
    public class SubReqEvent06 : Reqevent
    {
        [DataMember(IsRequired = false)]
        public string type { get; set; }

        [DataMember(IsRequired = false)]
        public string appid { get; set; }
    }

    [DataContract(Name = "Reqevent")]
    public class SubReqEvent30 : Reqevent
    {
        [DataMember(IsRequired = false)]
        public int actionType { get; set; }
        [DataMember(IsRequired = false)]
        public int connResult { get; set; }
    }
    [DataContract(Name = "Reqevent")]
    public class SubTypeEvent : Reqevent
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }        
    }

    /// <summary>
    /// This class has no DataContract attribute. It holds timing state for one cast session; the
    /// report values are copied out of it as strings of milliseconds.
    /// </summary>
    public class SubReqEvent29CastParam
    {        
        public string castType { get; set; }
        public DateTime startTime { get; set; }

        public DateTime? p2pStartTime { get; set; }
        public string p2pNegoTime { get; set; }     //ms
        public string castTime { get; set; }        //ms

        public string result { get; set; }

        public bool IsReported {get;set;}
        /// <summary>
        /// p2pNegoTime is "0" when no P2P start was recorded. Otherwise it is the milliseconds from
        /// p2pStartTime to now, with a fraction; for example, a start 1.5 s ago gives "1500" plus
        /// whatever fraction has accumulated.
        /// </summary>
        public void CalP2pNegoTime()
        {
            p2pNegoTime = "0";
            if (p2pStartTime != null)
            {
                DateTime signStartTmp = p2pStartTime.Value;
                // Both ends use local DateTime.Now, so a clock change during negotiation skews the
                // result, and it can even go negative.
                p2pNegoTime = (DateTime.Now - signStartTmp).TotalMilliseconds.ToString();
            }
        }
        /// <summary>
        /// startTime must be set first. The default DateTime.MinValue would yield an enormous
        /// duration.
        /// </summary>
        public void CalCastTime()
        {
            // The result is formatted with the current culture, so the decimal separator may be a
            // comma.
            castTime = (DateTime.Now - startTime).TotalMilliseconds.ToString();
        }
    }
}
