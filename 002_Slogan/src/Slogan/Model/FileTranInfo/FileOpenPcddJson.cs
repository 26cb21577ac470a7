/*
 * JSON model with the same command, session, server, position and file-count fields as
 * FileOpenPcJson, without the cast size and leftnum. Here the port is an int and the files are
 * FilesContent entries. A null string or a null file list is left out on serialization, but the
 * int values are always written. Keys equal the property names, so FileNum and FileType stay
 * capitalized next to lower-case keys such as cmd.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Slogan.Model.FileTranInfo
{
    public class FileOpenPcddJson
    {
        int _cmd;
        string _sessionCode;
        string _fileServerIp;
        int _fileServerPort;
        List<FilesContent> _files;

        int fileNum;
        string fileType;
        int _point_x;
        int _point_y;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int FileNum
        {
            get => fileNum;
            set => fileNum = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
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

        /// <summary>
        /// As an int, the port is written as a JSON number, and as 0 when unset.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int fileServerPort
        {
            get => _fileServerPort;
            set => _fileServerPort = value;
        }

        /// <summary>
        /// Holds FilesContent entries; the key is omitted when the list is null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<FilesContent> files
        {
            get => _files;
            set => _files = value;
        }
    }
}
