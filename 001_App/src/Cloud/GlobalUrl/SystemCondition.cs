using System.Collections.Generic;

namespace App.Cloud.GlobalUrl
{
    /// <summary>
    /// The device and product that a config request is made for; field numbers are in
    /// ProtoAdapterForSystemCondition.
    /// </summary>
    class SystemCondition
    {
        public string PackageName { get; set; }
        public int VersionCode { get; set; }
        public string BuildNumber { get; set; }
        public string ChannelId { get; set; }
        public string PlatformBrand { get; set; }
        public string PlatformOsVersion { get; set; }
        public int PlatformAndroidVersion { get; set; }
        public string Model { get; set; }
        public string RegionCode { get; set; }
        public int AdgModel { get; set; }
        public int Preview { get; set; }

        public static ProtoAdapterForSystemCondition Adapter { get; } = new();
    }

    /// <summary>
    /// Custom conditions of a config request, sent as a string-to-string map.
    /// </summary>
    class MatchCondition
    {
        public Dictionary<string, string> Conditions { get; } = new();

        public static IDictionary<string, string> ToMap(MatchCondition condition)
        {
            return condition?.Conditions;
        }
    }
}
