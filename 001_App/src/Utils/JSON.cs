/*
 * Wraps System.Text.Json with one shared options object, turning malformed JSON into a logged
 * default value instead of an exception.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace App.Utils {
    class JSON {
        private static readonly JsonSerializerOptions s_Option
            = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string ToJson<T>(T t) {
            return JsonSerializer.Serialize(t, s_Option);
        }

        public static string ToJson(object t) {
            return JsonSerializer.Serialize(t, s_Option);
        }

        /// <summary>
        /// Only JsonException is caught and gives default, e.g. null for classes or 0 for int;
        /// other exceptions, such as a null string, still propagate.
        /// </summary>
        public static T FromJson<T>(string json) {
            try {
                return JsonSerializer.Deserialize<T>(json, s_Option);
            } catch (JsonException) {
                Logger<JSON>.E($"bad json string, data: {json}");
                return default;
            }
        }

        public static T FromJson<T>(ReadOnlySpan<byte> json) {
            try {
                return JsonSerializer.Deserialize<T>(json, s_Option);
            } catch (JsonException) {
                Logger<JSON>.E($"bad json string, data: {Encoding.UTF8.GetString(json.ToArray())}");
                return default;
            }
        }

        public static T FromJson<T>(JsonNode json) {
            try {
                return JsonSerializer.Deserialize<T>(json, s_Option);
            } catch (JsonException) {
                Logger<JSON>.E("bad json string");
                return default;
            }
        }

        /// <summary>
        /// Null or empty text and malformed JSON both return null.
        /// </summary>
        public static JsonNode Parse(string json) {
            if (string.IsNullOrEmpty(json)) {
                Logger<JSON>.E("invalid parameter");
                return null;
            }
            try {
                return JsonNode.Parse(json);
            } catch (JsonException) {
                Logger<JSON>.E($"bad json string, data: {json}");
            }
            return null;
        }
    }
}
