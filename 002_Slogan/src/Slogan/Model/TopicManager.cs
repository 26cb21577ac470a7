/*
 * Holds topic names as string constants and builds two comma-separated lists from them, one for
 * subscribing and one for publishing, with each topic followed by ",0". Both builders add a comma
 * after every pair and remove the last one with TrimEnd, which strips only trailing commas. No
 * topic contains a comma, so the list splits cleanly into name and value pairs.
 */
using System;
using System.Linq;
using System.Text;

namespace Slogan.Model
{
    public class TopicManager
    {
        public const string HeySynergy_AppRelay = "Zenridor_HeySynergy_PCConnect_Relay";
        public const string Zenridor_PcConnect = "Zenridor_PcConnect";
        public const string PcOneSpaceTopic = "PcOneSpaceTopic";
        public const string Zenridor_CastMaterial = "Zenridor_HeySynergy_PadConnect_CastMaterial";
        /// <summary>
        /// The value ends with a space, and that space goes into the publish list as part of the
        /// topic name.
        /// </summary>
        public const string Zenridor_LinkerConnect = "Zenridor_LinkerConnect ";
		public const string MaterialFlowTopic = "MaterialFlowTopic";
        /// <summary>
        /// Builds "topic,0" pairs joined by commas, then trims the final comma. The result is
        /// "Zenridor_HeySynergy_PCConnect_Relay,0,Zenridor_PcConnect,0".
        /// </summary>
        public static string GetAllSubscribeTopics()
        {
            StringBuilder subsciberTopics = new StringBuilder();
            subsciberTopics.Append(HeySynergy_AppRelay).Append(",0").Append(",");
            subsciberTopics.Append(Zenridor_PcConnect).Append(",0").Append(",");
          
            return subsciberTopics.ToString().TrimEnd(',');
        }

        /// <summary>
        /// Produces five topic,0 pairs in the order they are appended; PcOneSpaceTopic comes last,
        /// so the output ends in "PcOneSpaceTopic,0".
        /// </summary>
        public static string GetAllPublishTopics()
        {
            StringBuilder publishTopics = new StringBuilder();
            publishTopics.Append(Zenridor_CastMaterial).Append(",0").Append(",");
            publishTopics.Append(MaterialFlowTopic).Append(",0").Append(",");
            publishTopics.Append(Zenridor_PcConnect).Append(",0").Append(",");
            publishTopics.Append(Zenridor_LinkerConnect).Append(",0").Append(",");
            publishTopics.Append(PcOneSpaceTopic).Append(",0").Append(",");
            return publishTopics.ToString().TrimEnd(',');
        }
    }
}
