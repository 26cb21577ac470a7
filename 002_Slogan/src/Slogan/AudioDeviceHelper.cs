using log4net;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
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
        private NotificationClient notificationClient;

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
                    notificationClient = new NotificationClient();
                    enumerator.RegisterEndpointNotificationCallback(notificationClient);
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
                    enumerator.UnregisterEndpointNotificationCallback(notificationClient);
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

        /// <summary>
        /// Logs each endpoint change that Windows reports.
        /// </summary>
        private class NotificationClient : IMMNotificationClient
        {
            public void OnDeviceStateChanged(string deviceId, DeviceState newState)
            {
                log.Info($"audio device {deviceId} state: {newState}");
            }

            public void OnDeviceAdded(string pwstrDeviceId)
            {
                log.Info($"audio device added: {pwstrDeviceId}");
            }

            public void OnDeviceRemoved(string deviceId)
            {
                log.Info($"audio device removed: {deviceId}");
            }

            public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
            {
                log.Info($"default audio device ({flow}, {role}): {defaultDeviceId}");
            }

            public void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
            {
            }
        }
    }
}
