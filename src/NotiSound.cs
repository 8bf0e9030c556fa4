/*
 * Plays order alert sounds: a looping alarm while an order is waiting, and one-shot sounds when an
 * order's status changes. PlayListChange packages each request as SoundData and hands it to a
 * single BackgroundWorker. Requests that arrive while the worker is busy wait in pendingQueue and
 * are started one at a time from RunWorkerCompleted, so DoWork runs for one request at a time and
 * it alone changes PlayList, PlayTarget and IsPlaying. SetVolume runs at construction and maps the
 * alarm settings stored in the registry onto the wave output volume.
 */
using milaZa.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Media;
using System.Runtime.InteropServices;
using System.Timers;

namespace milaZa
{
    public class NotiSound
    {
        /// <summary>
        /// The player currently looping; meaningful only while IsPlaying is true.
        /// </summary>
        SoundPlayer PlayTarget;

        bool IsPlaying = false;

        [DllImport("winmm.dll", SetLastError = true)]
        private static extern int waveOutSetVolume(IntPtr device, uint volume);

        /// <summary>
        /// Plays the OrdDeli sound once, asynchronously, so the current volume can be heard.
        /// </summary>
        public void VolumeTest()
        {
            OrdDeliplayer.Play();
        }

        SoundPlayer DeliDoneplayer = new SoundPlayer(Resources.DeliDone);
        SoundPlayer OrdCnelplayer = new SoundPlayer(Resources.OrdCnel);
        SoundPlayer OrdDeliplayer = new SoundPlayer(Resources.OrdDeli);
        SoundPlayer OrdWrapplayer = new SoundPlayer(Resources.OrdWrap);

        System.Timers.Timer playbackTimer;

        int playbackInterval = 3000;

        public NotiSound()
        {
            SoundWorker.DoWork += new DoWorkEventHandler(SoundWorker_DoWork);
            SoundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SoundWorker_RunWorkerCompleted);
            SetVolume();
        }

        BackgroundWorker SoundWorker = new BackgroundWorker();

        Queue<SoundData> pendingQueue = new Queue<SoundData>();

        /// <summary>
        /// Orders whose alarm is still active, newest first. The looping sound is chosen from the
        /// entry at index 0.
        /// </summary>
        List<NotiData> PlayList = new List<NotiData>();

        private void SoundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Starts the next queued request only after the previous run has finished, which keeps
            // requests strictly sequential.
            if (pendingQueue.Count > 0)
            {
                SoundWorker.RunWorkerAsync(pendingQueue.Dequeue());
            }
        }

        private void PlaySync(SoundPlayer player)
        {
            try
            {
                if (player.Stream != null)
                    player.Stream.Position = 0;
                player.PlaySync();
            }
            catch (Exception ex)
            {
                LogUtil.Instance().Log($"SoundPlayer PlaySync Error: {ex}");
            }
        }

        private void PlayLooping(SoundPlayer player)
        {
            try
            {
                if (player.Stream != null)
                    player.Stream.Position = 0;
                player.PlayLooping();
            }
            catch (Exception ex)
            {
                LogUtil.Instance().Log($"SoundPlayer PlayLooping Error: {ex}");
            }
        }

        private void SoundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                SoundData soundData = (SoundData)e.Argument;

                // Any status other than 1 ends the alarm for that order. The loop is stopped, the
                // order is dropped from PlayList, a one-shot sound plays for statuses 4 to 7, and
                // the loop resumes for whichever order is now first.
                if (soundData.status != 1)
                {
                    // If the order is not listed, Find returns a default NotiData with a null
                    // orderId and deliveryType 0.
                    NotiData notiData = PlayList.Find(data => data.orderId == soundData.orderId);
                    if (IsPlaying)
                    {
                        PlayTarget.Stop();
                        IsPlaying = false;
                    }

                    PlayList.Remove(notiData);

                    // PlaySync blocks this worker until the sound ends, so the looping alarm
                    // restarts only afterwards and queued requests wait behind it.
                    switch (soundData.status)
                    {
                        case 1:
                            return;
                        case 4:
                            if (notiData.deliveryType == 2) { PlaySync(DeliDoneplayer); }
                            else { PlaySync(DeliDoneplayer); }
                            break;
                        case 5:
                            PlaySync(DeliDoneplayer);
                            break;
                        case 6:
                            PlaySync(DeliDoneplayer);
                            break;
                        case 7:
                            PlaySync(OrdCnelplayer);
                            break;
                    }

                    if (PlayList.Count != 0)
                    {
                        // deliveryType 1 selects OrdDeliplayer and 2 selects OrdWrapplayer. Any
                        // other value leaves PlayTarget on the previous player.
                        switch (PlayList[0].deliveryType)
                        {
                            case 1:
                                PlayTarget = OrdDeliplayer;
                                break;
                            case 2:
                                PlayTarget = OrdWrapplayer;
                                break;
                        }
                        PlayLooping(PlayTarget);
                        IsPlaying = true;
                    }
                }
                else
                {
                    // Status 1 registers a waiting order. Contains compares these structs field by
                    // field, so the same order id with a different deliveryType counts as new,
                    // while an exact repeat is ignored and the current alarm keeps running.
                    NotiData notiData = new NotiData { orderId = soundData.orderId, deliveryType = soundData.deliveryType };

                    if (!PlayList.Contains(notiData))
                    {
                        if (IsPlaying)
                        {
                            PlayTarget.Stop();
                            IsPlaying = false;
                        }
                        // Inserting at the front makes the newest order's sound the one that
                        // loops.
                        PlayList.Insert(0, notiData);

                        switch(PlayList[0].deliveryType)
                        {
                            case 1:
                                PlayTarget = OrdDeliplayer;
                                break;
                            case 2:
                                PlayTarget = OrdWrapplayer;
                                break;
                        }
                        PlayLooping(PlayTarget);
                        IsPlaying = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Instance().Log($"SoundWorker Error: {ex}");
                return;
            }
        }


        public struct NotiData
        {
            public string orderId;
            public int deliveryType;
        }

        public struct SoundData
        {
            public string orderId;
            public int deliveryType;
            public int status;
        }

        public void PlayListChange(string orderId, int deliveryType, int status)
        {
            var soundData = new SoundData { orderId = orderId, deliveryType = deliveryType, status = status };

            // BackgroundWorker throws if it is started while busy, so requests made during that
            // time are queued instead.
            if (SoundWorker.IsBusy)
            {
                pendingQueue.Enqueue(soundData);
                return;
            }

            SoundWorker.RunWorkerAsync(soundData);
        }

        public static NotiSound SingleTon;

        public static NotiSound Instance()
        {
            if (SingleTon == null)
            {
                SingleTon = new NotiSound();
            }
            return SingleTon;
        }

        /// <summary>
        /// Reads HKCU\milaZa\AlarmSetting. A missing key sets full volume, IsUseAlarm false mutes,
        /// and otherwise volume is read as a percentage.
        /// </summary>
        public void SetVolume()
        {
            RegistryKey RootKey = Registry.CurrentUser.OpenSubKey("milaZa");

            if (RootKey == null)
            {
                waveOutSetVolume(IntPtr.Zero, 0xFFFFFFFFu);
                return;
            }

            RegistryKey AlarmKey = RootKey.OpenSubKey("AlarmSetting");
            RootKey.Close();

            if (AlarmKey == null)
            {
                waveOutSetVolume(IntPtr.Zero, 0xFFFFFFFFu);
                return;
            }

            if (!Convert.ToBoolean(AlarmKey.GetValue("IsUseAlarm")))
            {
                AlarmKey.Close();
                waveOutSetVolume(IntPtr.Zero, 0x00000000u);
                return;
            }

            int volumePercent = Convert.ToInt32(AlarmKey.GetValue("volume"));
            AlarmKey.Close();

            try
            {
                // The percentage is scaled to 0..65535 and copied into both 16-bit halves, the
                // left and right channels of waveOutSetVolume. For example, 50 gives 32767
                // (0x7FFF), so the call receives 0x7FFF7FFF; 100 gives 0xFFFFFFFF.
                int vol = (int)((volumePercent * 65535) / 100d);

                uint vol1 = (uint)(vol & 0x0000ffff);
                uint vol2 = (uint)(vol << 16);
                waveOutSetVolume(IntPtr.Zero, vol1 | vol2);
            }
            catch { }
        }
    }
}
