/*
 * Holds the request header, which is serialized next to the event body. DataReportHelper sets only
 * postTime, so every other member is sent with its default.
 */
using System.Runtime.Serialization;

namespace Slogan
{
    [DataContract]
    public class Reqhead
    {
        public const int APPID = 20283;

        private int _appId;
        private string _imei="";
        /// <summary>
        /// String members start as empty strings, so unset ones serialize as "" rather than null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string imei
        {
            get { return _imei; }
            set { _imei = value; }
        }

        private string _model="";
        /// <summary>
        /// model has no DataMember attribute, so the data-contract serializer leaves it out of the
        /// JSON entirely.
        /// </summary>
        public string model
        {
            get { return _model; }
            set { _model = value; }
        }

        private string _osVersion="";
        [DataMember(IsRequired = false)]
        public string osVersion
        {
            get { return _osVersion; }
            set { _osVersion = value; }
        }

        private string _romVersion="";
        [DataMember(IsRequired = false)]
        public string romVersion
        {
            get { return _romVersion; }
            set { _romVersion = value; }
        }

        private string _androidVersion="";
        [DataMember(IsRequired = false)]
        public string androidVersion
        {
            get { return _androidVersion; }
            set { _androidVersion = value; }
        }

        private string _sdkVersion="";
        [DataMember(IsRequired = false)]
        public string sdkVersion
        {
            get { return _sdkVersion; }
            set { _sdkVersion = value; }
        }

        private string _appVersion="";
        [DataMember(IsRequired = false)]
        public string appVersion
        {
            get { return _appVersion; }
            set { _appVersion = value; }
        }

        /// <summary>
        /// Fixed at APPID, like Reqevent.appId: reads return the constant, and the setter stores
        /// the constant whatever value it receives.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int appId
        {
            get { return APPID; }
            set { _appId = APPID; }
        }

        private string _channel="";
        [DataMember(IsRequired = false)]
        public string channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        private string _ssoid = "";
        [DataMember(IsRequired = false)]
        public string ssoid
        {
            get { return _ssoid; }
            set { _ssoid = value; }
        }

        private string _access="";
        [DataMember(IsRequired = false)]
        public string access
        {
            get { return _access; }
            set { _access = value; }
        }

        private string _region="";
        [DataMember(IsRequired = false)]
        public string region
        {
            get { return _region; }
            set { _region = value; }
        }

        private string _brand="";
        [DataMember(IsRequired = false)]
        public string brand
        {
            get { return _brand; }
            set { _brand = value; }
        }

        private string _duid = "";
        [DataMember(IsRequired = false)]
        public string duid
        {
            get { return _duid; }
            set { _duid = value; }
        }

        private string _ouid = "";
        [DataMember(IsRequired = false)]
        public string ouid
        {
            get { return _ouid; }
            set { _ouid = value; }
        }

        private string _guid = "";
        [DataMember(IsRequired = false)]
        public string guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        /// <summary>
        /// Set from DateTime.Now.Ticks when a header is built. It is therefore a local-time count
        /// of 100-nanosecond intervals, not a Unix timestamp.
        /// </summary>
        [DataMember(IsRequired = false)]
        public long postTime
        {
            get;
            set;
        }
    }
}
