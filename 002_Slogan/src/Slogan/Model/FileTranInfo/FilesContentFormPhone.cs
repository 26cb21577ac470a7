/*
 * Two JSON models with the same shape for one file entry: a name, a size, an MD5 string, a base64
 * image string and a URI. FilesContentFormPhone is the entry type in FileOpenPcJson, and
 * FilesContent is the entry type in FileOpenPcddJson. Null strings are left out when serializing,
 * but fileSize is a long and is always written, as 0 if never set. Keys follow the property names,
 * so the MD5 value goes under file_md5 even though its field is named _fileMd5.
 */
using Newtonsoft.Json;

namespace Slogan.Model.FileTranInfo
{
    public class  FilesContentFormPhone
    {
        string _fileName;
        long _fileSize;
        string _fileMd5;
        string _img_base64;
        string _mFileUri;

        /// <summary>
        /// Holds the base64 text itself, not decoded bytes.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string img_base64
        {
            get => _img_base64;
            set => _img_base64 = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string fileName
        {
            get => _fileName;
            set => _fileName = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public long fileSize
        {
            get => _fileSize;
            set => _fileSize = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string file_md5
        {
            get => _fileMd5;
            set => _fileMd5 = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string fileUri
        {
            get => _mFileUri;
            set => _mFileUri = value;
        }

    }

    /// <summary>
    /// Has the same members and JSON keys as FilesContentFormPhone, so one JSON entry deserializes
    /// into either type with the same result.
    /// </summary>
    public class FilesContent
    {
         string _fileName;
         long _fileSize;
         string _fileMd5;
         string _img_base64;
         string _mFileUri;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string img_base64
        {
            get => _img_base64;
            set => _img_base64 = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string fileName
        {
            get => _fileName;
            set => _fileName = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public long fileSize
        {
            get => _fileSize;
            set => _fileSize = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string file_md5
        {
            get => _fileMd5;
            set => _fileMd5 = value;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string fileUri
        {
            get => _mFileUri;
            set => _mFileUri = value;
        }
    }
}
