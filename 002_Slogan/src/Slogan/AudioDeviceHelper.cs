using log4net;
using NAudio.CoreAudioApi;
using System;

namespace Slogan
{
    /// <summary>
    /// Watches the PC's audio endpoints (speakers, microphones) from the client's start to its exit
    /// and logs each change, so that the log tells which devices calls and mirroring had.
    /// </summary>
    public class AudioDeviceHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AudioDeviceHelper));
        private static readonly AudioDeviceHelper instance = new AudioDeviceHelper();

        private MMDeviceEnumerator enumerator;
        private MMDeviceNotificationClient notificationClient;

        public static AudioDeviceHelper GetInstance()
        {
            return instance;
        }

        public void RegisterDeviceWatcher()
        {
            try
            {
                if (enumerator == null)
                {
                    enumerator = new MMDeviceEnumerator();
                    notificationClient = enumerator.CreateNotificationClient(false);
                    notificationClient.DeviceStateChanged += (sender, e) => log.Info($"audio device {e.DeviceId} state: {e.NewState}");
                    notificationClient.DeviceAdded += (sender, e) => log.Info($"audio device added: {e.DeviceId}");
                    notificationClient.DeviceRemoved += (sender, e) => log.Info($"audio device removed: {e.DeviceId}");
                    notificationClient.DefaultDeviceChanged += (sender, e) => log.Info($"default audio device ({e.Flow}, {e.Role}): {e.DeviceId}");
                    log.Info("audio device watcher registered, output: " + ConstDefine.GetSoundCardType());
                }
            }
            catch (Exception ex)
            {
                log.Error("RegisterDeviceWatcher error: " + ex.Message);
            }
        }

        public void UnRegisterDeviceWatcher()
        {
            try
            {
                if (enumerator != null)
                {
                    notificationClient.Dispose();
                    notificationClient = null;
                    enumerator.Dispose();
                    enumerator = null;
                }
            }
            catch (Exception ex)
            {
                log.Error("UnRegisterDeviceWatcher error: " + ex.Message);
            }
        }
    }
}
