/*
 * Holds one jack's port number, type and status as a mutable record, filled by the constructor and
 * changeable through the property setters.
 */
using SydaRex.Util.Types;

namespace SydaRex.JackUtil
{
    public class JackInfo
    {
        /// <summary>
        /// Read-only through Id and written nowhere in this class, so it holds the int default 0.
        /// </summary>
        private int _id;     
        private JackStatus _jackStatus;
        private int _jackPort;
        private JackType _jackType;

        public JackInfo(int jackPort, JackType jackType, JackStatus jackStatus)
        {
            _jackPort = jackPort;
            _jackType = jackType;
            _jackStatus = jackStatus;
        }

        #region Getter & Setter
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
        #endregion

    }
}
