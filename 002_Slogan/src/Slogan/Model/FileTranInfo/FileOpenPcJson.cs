/*
 * JSON model for a file-open command. It holds a command code, a session code, the file server
 * address and port, a list of file entries, a position, and cast width and height. Every property
 * is marked to be skipped when null, but only the string and list properties can be null. The int
 * properties are always written, as 0 if never set. No PropertyName is given, so each key is the
 * property name as written: FileNum and FileType are serialized with capitals, while the others
 * stay lower case.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace Slogan.Model.FileTranInfo
{
   public  class FileOpenPcJson
    {
        int _cmd;
        string _sessionCode;
        string _fileServerIp;
        /// <summary>
        /// The port is held as a string here, while FileOpenPcddJson holds it as an int.
        /// </summary>
        string _fileServerPort;
        List<FilesContentFormPhone> _files;
        int fileNum;
        string fileType;
        int _point_x;
        int _point_y;

        int _castwidth;
        int _castheight;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int FileNum
        {
            get => fileNum;
            set => fileNum = value;
        }
        [JsonProperty(NullValueHandling =NullValueHandling.Ignore)]
        public string FileType
        {
            get => fileType;
            set => fileType = value;
        }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int point_x
        {
            get => _point_x;
            set => _point_x = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int point_y
        {
            get => _point_y;
            set => _point_y = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int castwidth
        {
            get => _castwidth;
            set => _castwidth = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int castheight
        {
            get => _castheight;
            set => _castheight = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int cmd
        {
            get => _cmd;
            set => _cmd = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string sessionCode
        {
            get => _sessionCode;
            set => _sessionCode = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string fileServerIp
        {
            get => _fileServerIp;
            set => _fileServerIp = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string fileServerPort
        {
            get => _fileServerPort;
            set => _fileServerPort = value;
        }

        /// <summary>
        /// Holds FilesContentFormPhone entries. When the list is null, the files key is left out of
        /// the output.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<FilesContentFormPhone> files {
            get => _files;
            set => _files = value;
        }

        /// <summary>
        /// An auto-property with no explicit backing field. Like the other ints, it is written even
        /// when it is 0.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int leftnum { get; set; }
    }
}
