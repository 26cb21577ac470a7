/*
 * Hand-written protobuf adapters for SystemCondition and UpdateConfigItem, each mapping properties
 * to fixed field tags. Encode writes the fields in ascending tag order. GetEncodedSize sums the
 * sizes of exactly those fields, and Decode fills a fresh object from whichever tags arrive. Both
 * adapters are built with length-delimited encoding, the wire type of embedded messages.
 */
#region Tag Interface for Proto

namespace App.Cloud.GlobalUrl
{
    /// <summary>
    /// Tags 1 to 11 and each field's adapter form the wire contract for SystemCondition.
    /// Renumbering a tag or changing its type breaks compatibility with any peer that uses the same
    /// schema.
    /// </summary>
    class ProtoAdapterForSystemCondition : ProtoAdapterForScalar<SystemCondition>
    {
        protected override void Encode(ProtoWriter writer, SystemCondition value)
        {
            ProtoAdapter.ForString.Encode(writer, 1, value.PackageName);
            ProtoAdapter.ForInt32.Encode(writer, 2, value.VersionCode);
            ProtoAdapter.ForString.Encode(writer, 3, value.BuildNumber);
            ProtoAdapter.ForString.Encode(writer, 4, value.ChannelId);
            ProtoAdapter.ForString.Encode(writer, 5, value.PlatformBrand);
            ProtoAdapter.ForString.Encode(writer, 6, value.PlatformOsVersion);
            ProtoAdapter.ForInt32.Encode(writer, 7, value.PlatformAndroidVersion);
            ProtoAdapter.ForString.Encode(writer, 8, value.Model);
            ProtoAdapter.ForString.Encode(writer, 9, value.RegionCode);
            ProtoAdapter.ForInt32.Encode(writer, 10, value.AdgModel);
            ProtoAdapter.ForInt32.Encode(writer, 11, value.Preview);
        }

        /// <summary>
        /// Must list the same tags and adapters as Encode. If a field is added to only one of them,
        /// the computed size no longer matches the bytes actually written.
        /// </summary>
        protected override int GetEncodedSize(SystemCondition value)
        {
            return ProtoAdapter.ForString.GetEncodedSize(1, value.PackageName) +
                    ProtoAdapter.ForInt32.GetEncodedSize(2, value.VersionCode) +
                    ProtoAdapter.ForString.GetEncodedSize(3, value.BuildNumber) +
                    ProtoAdapter.ForString.GetEncodedSize(4, value.ChannelId) +
                    ProtoAdapter.ForString.GetEncodedSize(5, value.PlatformBrand) +
                    ProtoAdapter.ForString.GetEncodedSize(6, value.PlatformOsVersion) +
                    ProtoAdapter.ForInt32.GetEncodedSize(7, value.PlatformAndroidVersion) +
                    ProtoAdapter.ForString.GetEncodedSize(8, value.Model) +
                    ProtoAdapter.ForString.GetEncodedSize(9, value.RegionCode) +
                    ProtoAdapter.ForInt32.GetEncodedSize(10, value.AdgModel) +
                    ProtoAdapter.ForInt32.GetEncodedSize(11, value.Preview);
        }

        internal override SystemCondition Decode(ProtoReader reader)
        {
            SystemCondition ret = new SystemCondition();
            // The callback runs with each tag read. Tags outside the switch are not stored, a
            // repeated tag overwrites the earlier value, and fields absent from the input keep
            // whatever new SystemCondition starts with.
            ProtoAdapter.Decode(reader, tag =>
            {
                switch (tag)
                {
                    case 1: ret.PackageName = ProtoAdapter.ForString.Decode(reader); break;
                    case 2: ret.VersionCode = ProtoAdapter.ForInt32.Decode(reader); break;
                    case 3: ret.BuildNumber = ProtoAdapter.ForString.Decode(reader); break;
                    case 4: ret.ChannelId = ProtoAdapter.ForString.Decode(reader); break;
                    case 5: ret.PlatformBrand = ProtoAdapter.ForString.Decode(reader); break;
                    case 6: ret.PlatformOsVersion = ProtoAdapter.ForString.Decode(reader); break;
                    case 7: ret.PlatformAndroidVersion = ProtoAdapter.ForInt32.Decode(reader); break;
                    case 8: ret.Model = ProtoAdapter.ForString.Decode(reader); break;
                    case 9: ret.RegionCode = ProtoAdapter.ForString.Decode(reader); break;
                    case 10: ret.AdgModel = ProtoAdapter.ForInt32.Decode(reader); break;
                    case 11: ret.Preview = ProtoAdapter.ForInt32.Decode(reader); break;
                }
            });
            return ret;
        }

        /// <summary>
        /// Length-delimited means each encoded instance is preceded by its byte length, which
        /// GetEncodedSize supplies.
        /// </summary>
        internal ProtoAdapterForSystemCondition() : base(FieldEncoding.LENGTH_DELIMITED)
        {
        }
    }
}

namespace App.Cloud.GlobalUrl
{
    /// <summary>
    /// Message for tags 1 to 7. Strings start null and ints start 0 until they are set or decoded,
    /// so a decoded item lacking a tag keeps those defaults.
    /// </summary>
    class UpdateConfigItem
    {
       
        public string ConfigCode { get; set; }
        public int Version { get; set; }
        public string Url { get; set; }
        public string PublicKey { get; set; }
        public int Interval { get; set; }
        public int Type { get; set; }
        public int DownloadUnderWifi { get; set; }

        /// <summary>
        /// A single adapter instance shared by all users of this type; the adapter class declares
        /// no fields of its own.
        /// </summary>
        public static ProtoAdapterForUpdateConfigItem Adapter { get; } = new ProtoAdapterForUpdateConfigItem();
    }
    class ProtoAdapterForUpdateConfigItem : ProtoAdapterForScalar<UpdateConfigItem>
    {
        /// <summary>
        /// ConfigCode, Url and PublicKey are written as strings and the other four as int32, in tag
        /// order 1 to 7.
        /// </summary>
        protected override void Encode(ProtoWriter writer, UpdateConfigItem value)
        {
            ProtoAdapter.ForString.Encode(writer, 1, value.ConfigCode);
            ProtoAdapter.ForInt32.Encode(writer, 2, value.Version);
            ProtoAdapter.ForString.Encode(writer, 3, value.Url);
            ProtoAdapter.ForString.Encode(writer, 4, value.PublicKey);
            ProtoAdapter.ForInt32.Encode(writer, 5, value.Interval);
            ProtoAdapter.ForInt32.Encode(writer, 6, value.Type);
            ProtoAdapter.ForInt32.Encode(writer, 7, value.DownloadUnderWifi);
        }

        /// <summary>
        /// Has to mirror Encode tag for tag, or the declared length and the written bytes diverge.
        /// </summary>
        protected override int GetEncodedSize(UpdateConfigItem value)
        {
            return 
                    ProtoAdapter.ForString.GetEncodedSize(1, value.ConfigCode) + 
                    ProtoAdapter.ForInt32.GetEncodedSize(2, value.Version) +
                    ProtoAdapter.ForString.GetEncodedSize(3, value.Url) +
                    ProtoAdapter.ForString.GetEncodedSize(4, value.PublicKey) +
                    ProtoAdapter.ForInt32.GetEncodedSize(5, value.Interval) +
                    ProtoAdapter.ForInt32.GetEncodedSize(6, value.Type) +
                    ProtoAdapter.ForInt32.GetEncodedSize(7, value.DownloadUnderWifi);
        }

        internal override UpdateConfigItem Decode(ProtoReader reader)
        {
            UpdateConfigItem ret = new UpdateConfigItem();
            // Each case assigns directly, so a message carrying tag 2 twice ends with the later
            // Version.
            ProtoAdapter.Decode(reader, tag =>
            {
                switch (tag)
                {
                    case 1
                        : ret.ConfigCode = ProtoAdapter.ForString.Decode(reader); break;
                    case 2
                        : ret.Version = ProtoAdapter.ForInt32.Decode(reader); break;
                    case 3
                        : ret.Url = ProtoAdapter.ForString.Decode(reader); break;
                    case 4
                        : ret.PublicKey = ProtoAdapter.ForString.Decode(reader); break;
                    case 5
                        : ret.Interval = ProtoAdapter.ForInt32.Decode(reader); break;
                    case 6
                        : ret.Type = ProtoAdapter.ForInt32.Decode(reader); break;
                    case 7
                        : ret.DownloadUnderWifi = ProtoAdapter.ForInt32.Decode(reader); break;
                }
            });
            return ret;
        }

        internal ProtoAdapterForUpdateConfigItem() : base(FieldEncoding.LENGTH_DELIMITED)
        {
        }
    }


}

#endregion
