using System.Collections.Generic;
using Newtonsoft.Json;

namespace Commonlib
{
    /// <summary>
    /// JSON text of the messages exchanged with the phone and of the data the client stores.
    /// </summary>
    public static class JsonHelper
    {
        public static string SerializeObject(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        /// <summary>
        /// The form used for what the client stores (user info, cookies): the same JSON.
        /// </summary>
        public static string SerializeObject1(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        public static T DeserializeJsonToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static List<T> DeserializeJsonToList<T>(string json)
        {
            return JsonConvert.DeserializeObject<List<T>>(json);
        }
    }
}
