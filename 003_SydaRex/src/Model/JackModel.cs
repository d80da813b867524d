/*
 * Describes one audio jack for data binding, decoding its type, location, color and status from
 * one packed pin configuration integer. The constructor decodes every field once and picks a
 * display name from the jack type, the jack id and the current mode. The setters raise
 * PropertyChanged with the property name so that bound views update. Later changes to the pin
 * configuration are not decoded again; callers must set the properties themselves.
 */
using SydaRex.JackUtil;
using SydaRex.Util.Types;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SydaRex.Model
{
    public class JackModel : INotifyPropertyChanged
    {
        private int m_jackID;
        private JackGeoLoc m_jackGeoLoc;
        private JackColors m_jackColor;
        private bool m_jackStatus;
        private DTJackType m_jackType;
        private string m_jackName;

        /// <summary>
        /// m_jackID must be assigned before GetJackName runs, because microphone jacks are named by
        /// their id.
        /// </summary>
        public JackModel(int id, int pinConfig, int curMode)
        {
            this.m_jackID = id;
            this.m_jackType = GetJackType(pinConfig);
            this.m_jackGeoLoc = GetJackGeoLoc(pinConfig);
            this.m_jackColor =  GetJackColor(pinConfig);
            // Any nonzero status nibble becomes true and 0 becomes false.
            this.m_jackStatus = Convert.ToBoolean(GetJackStatus(pinConfig));
            this.m_jackName = GetJackName(pinConfig, curMode);
        }

        public int JackId
        {
            get { return this.m_jackID; }
            set { this.m_jackID = value; OnPropertyChanged("JackId"); }
        }

        public JackGeoLoc JackLoc
        {
            get { return this.m_jackGeoLoc; }
            set { this.m_jackGeoLoc = value; OnPropertyChanged("JackLoc"); }
        }
        public JackColors JackColor
        {
            get { return this.m_jackColor; }
            set { this.m_jackColor = value; OnPropertyChanged("JackColor"); }
        }

        public bool JackState
        {
            get { return this.m_jackStatus; }
            set 
            {
                // Only this setter skips the notification when the value is unchanged; the other
                // setters always raise it.
                if (this.m_jackStatus != value)
                {
                    this.m_jackStatus = value;
                    OnPropertyChanged("JackState");
                }
            }
        }
        public DTJackType JackType
        { 
            get { return this.m_jackType; }
            set { this.m_jackType = value; OnPropertyChanged("JackType"); }
        }

        public string JackName
        {
            get { return this.m_jackName; }
            set { this.m_jackName = value; OnPropertyChanged("JackName"); }
        }

        /// <summary>
        /// Bits 16 to 21 hold the location. For example, 0x01020301 gives type 1 from bits 24 to
        /// 27, location 2, color 3 from bits 8 to 11 and status 1 from bits 0 to 3.
        /// </summary>
        public JackGeoLoc GetJackGeoLoc(int pinConfig)
        {
            return (JackGeoLoc)((pinConfig >> 16) & 0x3F);
        }
        public JackStatus GetJackStatus(int pinConfig)
        {
            return (JackStatus)(pinConfig & 0xF);
        }
        public JackColors GetJackColor(int pinConfig)
        {
            return (JackColors)((pinConfig >> 8) & 0xF);
        }
        public DTJackType GetJackType(int pinConfig)
        {
            return (DTJackType)((pinConfig >> 24) & 0xF);
        }
        /// <summary>
        /// Any jack type that no case handles, and a microphone jack whose id is neither 2 nor 3,
        /// gets an empty name.
        /// </summary>
        public string GetJackName(int pinConfig, int curMode)
        {
            string jackName = "";
            DTJackType jackType = GetJackType(pinConfig);
            switch (jackType)
            {
                case DTJackType.HeadPhoneJack:
                case DTJackType.RearHeadPhoneJack:
                    jackName = "HP";
                    break;
                case DTJackType.MicophoneJack:
                    if (m_jackID == 2)
                        jackName = "Mic(TRS)";
                    else if (m_jackID == 3)
                        jackName = "Mic(HP)";
                    break;
                case DTJackType.RearMicophone:
                    // Mode 1 names this jack as a microphone. Any other mode names it as a speaker
                    // output.
                    if (curMode == 1)
                        jackName = "Mic";
                    else
                        jackName = "Spk(C Sub)";
                    break;
                case DTJackType.LineIN:
                    // Only mode 8 turns the line input into a speaker output; all other modes keep
                    // the LineIn name.
                    if (curMode == 8)
                        jackName = "Spk(RL RR)";
                    else
                        jackName = "LineIn";
                    break;
                case DTJackType.LineOut:
                    jackName = "LineOut";
                    break;
                case DTJackType.FrontSpeakers:
                case DTJackType.RearSpeakers:
                case DTJackType.RearSpeakersSecond:
                case DTJackType.RearSpeakersThird:
                    if (curMode == 1)
                        jackName = "Speaker";
                    else
                        jackName = "Spk(L R)";
                    break;
            }
            return jackName;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every caller passes the name explicitly, so CallerMemberName only supplies a value when
        /// the argument is omitted.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
