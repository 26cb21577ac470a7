/*
 * Represents one peer device: its identity, BLE address, maker id and a numeric connection state,
 * raising PropertyChanged for data binding. State drives most of the rest. Setting it notifies the
 * localized TxtState, and for transient states it schedules a five-second reset to 0 on a new
 * thread. Progress reaches Percent in two ways: StartSend runs a 150 ms timer that reads a byte
 * count from the web socket server while sending, and SetPercent adds up reported chunks while
 * receiving. Both divide by mFileSize, which callers set beforehand.
 */
using log4net;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;


namespace Slogan.Model
{
    public class OShareDevice : INotifyPropertyChanged
    {
        /// <summary>
        /// Same value as the idle state 0, which TxtState maps to empty text and which the delayed
        /// reset in State returns to.
        /// </summary>
        public const int STATE_START = 0;

        public OShareDevice()
        {
        }


        /// <summary>
        /// Turns BleMac, held as a decimal string, into colon-separated upper-case hex. For
        /// example, a value whose hex form is 112233445566 gives "11:22:33:44:55:66". "X12" pads
        /// to 12 digits, so a leading zero byte is kept. A null or non-numeric BleMac gives null.
        /// </summary>
        public string FormatedBleMac
        {
            get
            {
                if (BleMac != null)
                {
                    if (UInt64.TryParse(BleMac, out UInt64 v))
                    {
                        try
                        {
                            // A value wider than 12 hex digits prints longer; the inserts then
                            // still place colons after the first ten digits, and the last group
                            // holds the extra digits.
                            string str = v.ToString("X12");
                            // Each Insert makes the string one character longer, so the positions
                            // step by three: after the colon at 2, the next pair boundary is at 5,
                            // then 8, 11 and 14.
                            string s = str.Insert(2, ":").Insert(5, ":").Insert(8, ":").Insert(11, ":").Insert(14, ":");
                            return s;
                        }
                        catch
                        {
                        }
                    }
                }
                return null;
            }
        }

        private string _id;
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                NotifyPropertyChanged("Id");
            }
        }

        private string _bleMac;
        public string BleMac
        {
            get
            {
                return _bleMac;
            }
            set
            {
                _bleMac = value;
                NotifyPropertyChanged("BleMac");
                NotifyPropertyChanged("FormatedBleMac");
            }
        }

        private string _deviceName;
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                _deviceName = value;
                NotifyPropertyChanged("DeviceName");
            }
        }

        private int _type;
        public int Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                NotifyPropertyChanged("Type");
            }
        }

        private string tipText { get; set; }

        public string TipText
        {
            get { return tipText; }
            set
            {
                tipText = value;
                NotifyPropertyChanged("TipText");
            }
        }

        /// <summary>
        /// Maps State to display text through Commonlib.LANBETECMethod.GetLanguageText using
        /// resource keys; states 401 to 403, 424 and 425 add a transport prefix. Reading it has
        /// side effects: state 302 resets Percent to 0, and every read moves LastFoundTime to ten
        /// seconds from now. The State setter notifies TxtState, so a bound view that re-reads it
        /// after each change triggers these effects.
        /// </summary>
        public string TxtState
        {
            get
            {
                string s = string.Empty;

                switch (State)
                {
                    // State 0 and any value not listed below give an empty string, which is
                    // returned without being logged.
                    case 0:
                        s = "";
                        break;
                    
                    case 301:
                        s = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0045");
                        break;
                    case 302:
                        s = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0046");
                        Percent = 0;
                        break;
                    case 303:
                        s = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_010L1");
                        break;
                    case 321:
                        s = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0047");
                        break;
                    case 401:
                        s = "BLE " + Commonlib.LANBETECMethod.GetLanguageText("New_ConnectionFail_01");
                        break;
                    case 402:
                        s = "P2P " + Commonlib.LANBETECMethod.GetLanguageText("New_ConnectionFail_01");
                        break;
                    case 403:
                        s = "P2P " + Commonlib.LANBETECMethod.GetLanguageText("CBUC_BREAK_INFO");
                        break;
                    case 320:
                        s = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0048");
                        break;

                    case 340:
                        s = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0049");
                        break;
                    case 390:
                        s = Commonlib.LANBETECMethod.GetLanguageText("CBUC_BREAK_INFO");
                        break;
                    case 410:
                        s = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0051");
                        break;
                    case 30001:
                        s = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_010L2");
                        break;
                    case 360:
                        s = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0052");
                        break;
                    case 370:
                        s = Commonlib.LANBETECMethod.GetLanguageText("FILE_FROM_PHONE_ACCEPT") + Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0108");
                        break;

                    case 424:
                        s = "BLE" + Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0151") + Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0108");
                        break;
                    case 425:
                        s = "WIFI" + Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0151") + Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0108");
                        break;
                    case 420:
                        s = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0106");
                        break;
                    case 421:
                        s = Commonlib.LANBETECMethod.GetLanguageText("OS130OSHARESTRING_0107");
                        break;

                    default:
                        break;
                }

                // Runs on every read, whatever the state, so LastFoundTime moves forward even when
                // the text is empty.
                LastFoundTime = DateTime.Now.AddSeconds(10);

                if (string.IsNullOrEmpty(s))
                {

                }
                else
                {
                    log.Debug("state change: " + s);
                }

                return s;
            }
        }

        private int _state = 0;
        public int State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                NotifyPropertyChanged("State");
                NotifyPropertyChanged("TxtState");

                // The values 0, 301, 302, 321 and 420 stay as set. Any other value starts a worker
                // thread that waits five seconds and then resets the state to 0 if it is still
                // outside that set. For example, setting 401 shows its failure text for about five
                // seconds and then returns to idle, unless 321 or another kept state was set in
                // the meantime.
                if (value != 0 && value != 420 && value != 302 
                    && value != 321 && value != 301)
                {
                    // The reset, and the PropertyChanged events it raises, happen on this new
                    // thread rather than the caller's. Setting 0 starts no further thread.
                    Thread thread = new Thread(() =>
                    {
                        Thread.Sleep(5000);
                        // Checks the current field rather than the value that started this thread.
                        // A newer transient value set within the five seconds is therefore reset
                        // by the older thread, possibly less than five seconds after it was set.
                        if (this._state != 0 && this._state != 420 && this._state != 302
                            && this._state != 321 && this._state != 301)
                        {
                            //非连接状态都回0
                            State = 0;
                        }
                    }
                        );
                    thread.Start();
                }
            }
        }


        private Visibility _TipVisible = Visibility.Hidden;

        public Visibility TipVisible
        {
            get
            {
                return _TipVisible;
            }
            set
            {
                _TipVisible = value;
                NotifyPropertyChanged("TipVisible");
                NotifyPropertyChanged("TipVisible");
            }
        }

        private bool HasInited = false;

        /// <summary>
        /// Running byte count for the current transfer. StartSend clears it, TimerBar_Elapsed
        /// copies it from the web socket server while sending, and SetPercent adds to it while
        /// receiving.
        /// </summary>
        public double mTempTotalSize = 0;

        private double _percent;


        /// <summary>
        /// A fraction from 0 to 1 rather than a percentage; both progress paths divide by mFileSize
        /// before assigning it.
        /// </summary>
        public double Percent
        {
            get
            {
                return _percent;
            }
            set
            {
                _percent = value;
                NotifyPropertyChanged("Percent");
                NotifyPropertyChanged("Percent");
            }
        }

        /// <summary>
        /// The total length that both progress paths divide by, so it is set before a transfer
        /// starts. If it is 0, the double divisions give Infinity or NaN instead of throwing.
        /// </summary>
        public long mFileSize = 0;//发送文件长度

        /// <summary>
        /// Within this class no SynchronizingObject is set, so Elapsed fires every 150 ms on a
        /// thread-pool thread; only StartSend starts it.
        /// </summary>
        public System.Timers.Timer timerBar = new System.Timers.Timer(150);

        /// <summary>
        /// 开始发送文件，这个动作一个文件只执行一次
        /// </summary>
        public void StartSend()
        {
            // 321 is one of the states the State setter keeps, so no five-second reset is
            // scheduled while sending.
            State = 321;//开始记时
            log.Debug("start send files");
            mTempTotalSize = 0;
            // Each call attaches the handler again, so a second StartSend on the same instance
            // makes every tick run TimerBar_Elapsed twice.
            timerBar.Elapsed += TimerBar_Elapsed;
            timerBar.Start();

        }

        private void TimerBar_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Ticks in any other state do nothing, but the timer keeps running until the fraction
            // reaches 1.
            if (State == 321)
            {
                this.mTempTotalSize = ovmWebSocketService.WebSocketServer.getInstance().mTempTotalSize;//发送文件
                // For example, 500 bytes sent of an mFileSize of 2000 gives 0.25, which goes to
                // Percent. At 2000 of 2000 the value is 1, so Percent keeps its last value below 1
                // and the timer stops.
                var pecent = ((double)this.mTempTotalSize) / ((double)this.mFileSize);
                if (pecent < 1)
                {
                    this.Percent = pecent;
                    log.Debug("percent=" + pecent);
                }
                else
                {
                    // Clears the shared counter on the server singleton so that the next
                    // transfer's count starts from 0 there.
                    ovmWebSocketService.WebSocketServer.getInstance().mTempTotalSize = 0;
                    this.timerBar.Stop();
                    log.Debug("timerbar stop");
                }
            }
        }

        internal void SetPercent(long progress)//接收文件
        {
            // Adds each reported chunk to the running total. For example, with mFileSize 1000, two
            // calls of 250 give a total of 500, p = 50 and Percent = 0.5. All the arithmetic is
            // done in double, so nothing is truncated to an integer.
            this.mTempTotalSize = this.mTempTotalSize + progress;
            var p = mTempTotalSize * 100 / mFileSize;
            log.Debug("progress=" + p + "%");
            Percent = p / 100;
        }

        internal void Pause()
        {
        }

        /// <summary>
        /// Maps CompanyId to a Companies value by testing ranges in order. Single ids that sit
        /// inside a range (11, 32, 66, 160) are checked before that range, so 11 gets its own
        /// member while 12 falls into the 10 to 19 group. Ids outside every range, such as 0, 40 or
        /// 120, give Others.
        /// </summary>
        public Companies Company
        {
            get
            {
                if (_companyid == 11)
                {
                    return Companies.Realme;
                }
                else if (_companyid >= 10 && _companyid <= 19)
                {
                    return Companies.Lanbetec;
                }
                else if (_companyid >= 20 && _companyid <= 29)
                {
                    return Companies.Vivo;
                }
                else if (_companyid == 32)
                {
                    return Companies.BlackShark;
                }
                else if (_companyid >= 30 && _companyid <= 39)
                {
                    return Companies.XiaoMi;
                }
                else if (_companyid >= 41 && _companyid <= 45)
                {
                    return Companies.OnePlus;
                }
                else if (_companyid >= 50 && _companyid <= 59)
                {
                    return Companies.Meizu;
                }
                else if (_companyid == 66)
                {
                    return Companies.RedMagic;
                }
                else if (_companyid >= 60 && _companyid <= 69)
                {
                    return Companies.Nubia;
                }
                else if (_companyid >= 70 && _companyid <= 75)
                {
                    return Companies.Samsung;
                }
                else if (_companyid >= 80 && _companyid <= 89)
                {
                    return Companies.ZTE;
                }
                else if (_companyid >= 90 && _companyid <= 95)
                {
                    return Companies.Smartisan;
                }

                else if (_companyid >= 100 && _companyid <= 109)
                {
                    return Companies.Lenovo;
                }
                else if (_companyid >= 110 && _companyid <= 119)
                {
                    return Companies.Moto;
                }
                else if (_companyid == 160)
                {
                    return Companies.ROG;
                }
                else if (_companyid >= 160 && _companyid <= 169)
                {
                    return Companies.Asus;
                }
                else if (_companyid >= 170 && _companyid <= 179)
                {
                    return Companies.Hisense;
                }

                else return Companies.Others;
            }
        }

        private int _companyid = 0;

        public int CompanyId
        {
            get
            {
                return _companyid;
            }
            set
            {
                _companyid = value;
                NotifyPropertyChanged("CompanyId");
                // Company is computed from this field, so its change is announced here too.
                NotifyPropertyChanged("Company");
            }
        }

        private DateTime _lastFoundTime;

        /// <summary>
        /// Not announced through PropertyChanged; the only write in this class comes from the
        /// TxtState getter.
        /// </summary>
        public DateTime LastFoundTime
        {
            get
            {
                return _lastFoundTime;
            }
            set
            {
                _lastFoundTime = value;
            }
        }

        private bool _isHover;

        public bool IsHover
        {
            get
            {
                return _isHover;
            }
            set
            {
                _isHover = value;
                NotifyPropertyChanged("IsHover");
            }
        }

        #region property changed
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every caller in this class passes the name explicitly, so the CallerMemberName default
        /// is never used here.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        protected static ILog log = LogManager.GetLogger(typeof(OShareDevice));
    }
}
