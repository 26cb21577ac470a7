/*
 * Defines the protobuf messages for a configuration update check and the hand-written adapters
 * that turn them into bytes and back. Each message class exposes one static Adapter. Its Encode
 * writes each field under a fixed tag, its GetEncodedSize adds up the same fields under the same
 * tags, and its Decode walks the incoming tags to fill a fresh object. The request adapter builds
 * on the item adapter's list form for field 1, SystemCondition's adapter for field 3 and a
 * string-to-string map for field 4. The response adapter reuses UpdateConfigItem's list adapter
 * for field 2. Keep Encode and GetEncodedSize in step, so that any field added to one also goes
 * into the other.
 */
using Google.Protobuf;
using System.Collections.Generic;

namespace App.Cloud.GlobalUrl
{
    /// <summary>
    /// One configuration entry: field 1 holds its code string and field 2 holds its int32 version.
    /// </summary>
    internal class CheckUpdateConfigItem
    {
        public string ConfigCode { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Created once and shared; the request adapter reaches items through this adapter's
        /// ForList form.
        /// </summary>
        public static ProtoAdapterForCheckUpdateConfigItem Adapter { get; } = new();
    }

    internal class ProtoAdapterForCheckUpdateConfigItem : ProtoAdapterForScalar<CheckUpdateConfigItem>
    {
        /// <summary>
        /// The base is built with LENGTH_DELIMITED, so an item travels inside another message as a
        /// length-prefixed field.
        /// </summary>
        internal ProtoAdapterForCheckUpdateConfigItem() : base(FieldEncoding.LENGTH_DELIMITED)
        {
        }

        protected override void Encode(ProtoWriter writer, CheckUpdateConfigItem value)
        {
            ProtoAdapter.ForString.Encode(writer, 1, value.ConfigCode);
            ProtoAdapter.ForInt32.Encode(writer, 2, value.Version);
        }

        protected override int GetEncodedSize(CheckUpdateConfigItem value)
        {
            return ProtoAdapter.ForString.GetEncodedSize(1, value.ConfigCode)
                + ProtoAdapter.ForInt32.GetEncodedSize(2, value.Version);
        }

        internal override CheckUpdateConfigItem Decode(ProtoReader reader)
        {
            var ret = new CheckUpdateConfigItem();
            // The callback runs once per field read. Tags other than 1 and 2 match no case and
            // leave ret untouched, and absent fields keep their defaults (a null code and version
            // 0).
            ProtoAdapter.Decode(reader, tag =>
            {
                switch (tag)
                {
                    case 1:
                        ret.ConfigCode = ProtoAdapter.ForString.Decode(reader);
                        break;

                    case 2:
                        ret.Version = ProtoAdapter.ForInt32.Decode(reader);
                        break;
                }
                return;
            });
            return ret;
        }
    }

    internal class CheckUpdateConfigRequest
    {
        public List<CheckUpdateConfigItem> ItemList { get; set; }

        public string ProductId { get; set; }

        public SystemCondition SystemCondition { get; set; }

        public MatchCondition MatchCondition { get; set; }

        public static ProtoAdapterForCheckUpdateConfigRequest Adapter { get; } = new();
    }

    internal class ProtoAdapterForCheckUpdateConfigRequest : ProtoAdapterForScalar<CheckUpdateConfigRequest>
    {
        /// <summary>
        /// The item list, the system condition and the custom-condition map each get their own
        /// adapter, built once per adapter instance and reused on every call.
        /// </summary>
        private readonly ProtoAdapterForList<CheckUpdateConfigItem> _itemListAdapter
            = CheckUpdateConfigItem.Adapter.ForList;
        private readonly ProtoAdapterForSystemCondition _systemConditionAdapter = SystemCondition.Adapter;
        private readonly ProtoAdapterForMap<string, string> _customConditionAdapter
            = ProtoAdapter.ForMap(ProtoAdapter.ForString, ProtoAdapter.ForString);

        internal ProtoAdapterForCheckUpdateConfigRequest() : base(FieldEncoding.LENGTH_DELIMITED)
        {
        }

        protected override void Encode(ProtoWriter writer, CheckUpdateConfigRequest value)
        {
            _itemListAdapter.Encode(writer, 1, value.ItemList);
            ProtoAdapter.ForString.Encode(writer, 2, value.ProductId);
            _systemConditionAdapter.Encode(writer, 3, value.SystemCondition);
            // MatchCondition is not written as a message of its own. ToMap flattens it into string
            // pairs for map field 4, and GetEncodedSize calls ToMap again so both methods see the
            // same pairs.
            _customConditionAdapter.Encode(writer, 4, MatchCondition.ToMap(value.MatchCondition));
        }

        protected override int GetEncodedSize(CheckUpdateConfigRequest value)
        {
            return _itemListAdapter.GetEncodedSize(1, value.ItemList)
                + ProtoAdapter.ForString.GetEncodedSize(2, value.ProductId)
                + _systemConditionAdapter.GetEncodedSize(3, value.SystemCondition)
                + _customConditionAdapter.GetEncodedSize(4, MatchCondition.ToMap(value.MatchCondition));
        }

        internal override CheckUpdateConfigRequest Decode(ProtoReader reader)
        {
            // ItemList starts empty so that Add works and a message with no field 1 decodes to an
            // empty list rather than null.
            var ret = new CheckUpdateConfigRequest
            {
                ItemList = new List<CheckUpdateConfigItem>()
            };
            ProtoAdapter.Decode(reader, tag =>
            {
                switch (tag)
                {
                    case 1:
                        // Field 1 repeats: each occurrence appends one decoded item, so items keep
                        // their wire order; three field-1 entries give a three-item list.
                        ret.ItemList.Add(_itemListAdapter.Decode(reader));
                        break;

                    case 2:
                        ret.ProductId = ProtoAdapter.ForString.Decode(reader);
                        break;

                    case 3:
                        ret.SystemCondition = _systemConditionAdapter.Decode(reader);
                        break;
                }
            });
            return ret;
        }
    }

    /// <summary>
    /// Reply to the update check: an error code (field 1), the items (field 2), the product id
    /// (field 3) and ProductMaxVersion as int32 (field 4).
    /// </summary>
    internal class CheckUpdateConfigResponse
    {
        public int ErrorCode { get; set; }

        public List<UpdateConfigItem> ItemList { get; set; }

        public string ProductId { get; set; }

        public int ProductMaxVersion { get; set; }

        public static ProtoAdapterForCheckUpdateConfigResponse Adapter { get; } = new();
    }

    internal class ProtoAdapterForCheckUpdateConfigResponse : ProtoAdapterForScalar<CheckUpdateConfigResponse>
    {
        private readonly ProtoAdapterForList<UpdateConfigItem> _itemListAdapter
            = UpdateConfigItem.Adapter.ForList;

        internal ProtoAdapterForCheckUpdateConfigResponse() : base(FieldEncoding.LENGTH_DELIMITED)
        {
        }

        protected override void Encode(ProtoWriter writer, CheckUpdateConfigResponse value)
        {
            ProtoAdapter.ForInt32.Encode(writer, 1, value.ErrorCode);
            _itemListAdapter.Encode(writer, 2, value.ItemList);
            ProtoAdapter.ForString.Encode(writer, 3, value.ProductId);
            ProtoAdapter.ForInt32.Encode(writer, 4, value.ProductMaxVersion);
        }

        protected override int GetEncodedSize(CheckUpdateConfigResponse value)
        {
            return ProtoAdapter.ForInt32.GetEncodedSize(1, value.ErrorCode)
                + _itemListAdapter.GetEncodedSize(2, value.ItemList)
                + ProtoAdapter.ForString.GetEncodedSize(3, value.ProductId)
                + ProtoAdapter.ForInt32.GetEncodedSize(4, value.ProductMaxVersion);
        }

        internal override CheckUpdateConfigResponse Decode(ProtoReader reader)
        {
            // As in the request, the list is created up front and each field-2 occurrence appends
            // one UpdateConfigItem; unset int fields decode to 0.
            var ret = new CheckUpdateConfigResponse
            {
                ItemList = new List<UpdateConfigItem>()
            };
            ProtoAdapter.Decode(reader, tag =>
            {
                switch (tag)
                {
                    case 1:
                        ret.ErrorCode = ProtoAdapter.ForInt32.Decode(reader);
                        break;

                    case 2:
                        ret.ItemList.Add(_itemListAdapter.Decode(reader));
                        break;

                    case 3:
                        ret.ProductId = ProtoAdapter.ForString.Decode(reader);
                        break;

                    case 4:
                        ret.ProductMaxVersion = ProtoAdapter.ForInt32.Decode(reader);
                        break;
                }
            });
            return ret;
        }
    }
}
