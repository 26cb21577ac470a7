/*
 * Defines the top-level JSON envelope: a header and a body that wraps the event array.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
namespace Slogan
{
    [DataContract]
    public class ReqData
    {
        [DataMember(IsRequired=false)]
        public Reqhead head { get; set; }
        [DataMember(IsRequired=false)]
        public ReqBody body { get; set; }
    }
    [DataContract]
    public class ReqBody
    {
        /// <summary>
        /// Serialized under the name ekv. DataReportHelper always puts exactly one event here.
        /// </summary>
        [DataMember(IsRequired=false,Name="ekv")]
        public Reqevent[] _event { get; set; }
    }
   
}
