namespace SydaRex.Util.Types
{
    /// <summary>
    /// Values are cast straight from the message value in CoreMsgListener, so their order must
    /// match the numbers the sender uses.
    /// </summary>
    public enum JackStatus
    {
        Unplug = 0,
        Plug,
        Unknown, 
    }

    /// <summary>
    /// Cast straight from the message value as well, so reordering members changes the meaning of
    /// incoming numbers.
    /// </summary>
    public enum JackType
    {
        Unplug = 0,
        Microphone,
        Headphone,
        Headset,
        LineInphone ,
    }

    public class JackInfo
    {
        /// <summary>
        /// The Id is not set here and stays 0 for every instance built through this constructor.
        /// </summary>
        public JackInfo(int jackPort, JackType jackType, JackStatus jackStatus)
        {
            _jackPort = jackPort;
            _jackType = jackType;
            _jackStatus = jackStatus;
        }

        private int _id;
        private JackStatus _jackStatus;
        private int _jackPort;
        private JackType _jackType;

        /// <summary>
        /// Read-only and never assigned in this class, so it always reads 0.
        /// </summary>
        public int Id
        {
            get { return _id; }
        }

        public JackStatus JackStatus
        {
            get { return _jackStatus; }
            set { _jackStatus = value; }
        }

        public int JackPort
        {
            get { return _jackPort; }
            set { _jackPort = value; }
        }

        public JackType JackType
        {
            get { return _jackType; }
            set { _jackType = value; }
        }
    }
}
