/*
 * Supports file transfer between phone and PC. One helper picks a destination path that does not
 * overwrite an existing file. The other deserializes a JSON command body and, by its numeric cmd
 * code, either sets open-file state or broadcasts a cancel, done or preview message through the
 * MVVM Light Messenger under a "Phone", "PC" or "DragPhone" token. Both methods are static, and
 * the dispatcher reaches instance state only through GetInstance().
 */
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Slogan.Entity;
using Slogan.Entity.FileTranMessages;
using Slogan.Model.FileTranInfo;
using Commonlib;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Google.Protobuf;

namespace Slogan.CommManager
{
    public partial class LoadDll : INotifyPropertyChanged
    {
        #region 文件传输
        /// <summary>
        /// 获取目标文件路径
        /// </summary>
        public static string GetNewFilePath(string dir, string filename)
        {
            // Joined with a literal backslash; if nothing exists at this path it is returned
            // unchanged.
            string filePath = dir + "\\" + filename;
            if (!File.Exists(filePath))
            {
                return filePath;
            }
            else
            {
                try
                {
                    string newFilePath = "";
                    int i = 1;
                    // Inserts (1), (2), ... before the extension until a free name is found, e.g.
                    // report.txt with report.txt and report(1).txt present yields report(2).txt;
                    // the loop ends only on a free name or an exception.
                    while (true)
                    {
                        newFilePath = dir +
                            "\\" + System.IO.Path.GetFileNameWithoutExtension(filePath) + "(" + i.ToString() + ")" +
                                System.IO.Path.GetExtension(filePath);
                        if (!File.Exists(newFilePath))
                        {
                            return newFilePath;
                        }
                        i++;
                    }
                }
                catch
                {
                    // If a file-system check throws, the original path is returned even though a
                    // file already exists there.
                    return filePath;
                }
            }
        }


        /// <summary>
        /// 处理cmd_body的消息
        /// </summary>
        public static bool DealWithcmd_body(string cmd_body)
        {
            log.Debug(cmd_body);
            FileOpenPcJson FOPJ = JsonHelper.DeserializeJsonToObject<FileOpenPcJson>(cmd_body);

            // The cmd code picks the action; messages carry either the whole parsed object or just
            // its sessionCode.
            switch (FOPJ.cmd)
            {
                case 3001://手机端发打开文件请求
                    // The open flag is set even when no files are listed; the phone path and
                    // transfer flags change only when at least one file is present, and only the
                    // first file's URI is kept.
                    ConstDefine.OpenFile = true;
                    if (FOPJ.files != null && FOPJ.files.Count > 0)
                    {
                        ConstDefine.OpenFilePhonePath = FOPJ.files[0].fileUri;
                        GetInstance().InitFileTransFlag();
                    }
                    break;
                case 3002: //手机端取消发送文件
                    // Only receivers registered for this message type with the same token get it.
                    Messenger.Default.Send<FileCancleMessage>(new FileCancleMessage() { FOPJ = FOPJ }, "Phone");
                    break;
                case 3003://手机端完成发送文件
                    Messenger.Default.Send<FileDoneMessage>(new FileDoneMessage { SessionCode = FOPJ.sessionCode }, "Phone");
                    break;
                case 2001://PC端发送文件，发送拖动请求
                    // Codes 2001, 1004 and any unlisted code are accepted with no action.
                    break;
                case 2002://PC端取消发送文件
                    Messenger.Default.Send<FileCancleMessage>(new FileCancleMessage() { FOPJ = FOPJ}, "PC");
                    break;
                case 2003://PC端完成发送文件
                    Messenger.Default.Send<FileDoneMessage>(new FileDoneMessage { SessionCode = FOPJ.sessionCode }, "PC");
                    break;

                //拖放的消息处理
                case 1001://手机拖动发送文件请求
                    Messenger.Default.Send<FileCancleMessage>(new FileCancleMessage() { FOPJ = FOPJ }, "DragPhone");
                    break;
                // Named constant defined elsewhere in the class; it must differ from the literal
                // case values here for the switch to compile.
                case SEND_FILE_PREVIEW_TO_PC_DONE://文件预览发送到PC完成
                    log.Info("SEND_FILE_PREVIEW_TO_PC_DONE");
                    FilePreviewMessage fpm = new FilePreviewMessage() { FOPJ = FOPJ };
                    Messenger.Default.Send<FilePreviewMessage>(fpm, "DragPhone");
                    break;
                case 1003://手机取消发送文件
                    Messenger.Default.Send<FileCancleMessage>(new FileCancleMessage() { FOPJ = FOPJ }, "Phone");
                    break;
                case 1004://手机拖动发送文件成功
                    break;
                case 1005://PC取消发送文件
                    // PC-side codes 1005 and 1006 are delivered under the Phone token, not PC.
                    Messenger.Default.Send<FileCancleMessage>(new FileCancleMessage() { FOPJ = FOPJ }, "Phone");
                    break;
                case 1006://PC拖动发送文件成功
                    Messenger.Default.Send<FileDoneMessage>(new FileDoneMessage { SessionCode = FOPJ.sessionCode }, "Phone");
                    break;
                default:
                    break;

            }
            // Returns false on every path, so callers cannot tell which case ran.
            return false;

        }
        #endregion


    }
}
