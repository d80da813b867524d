using System;

namespace SydaRex.Util.Types
{
    /// <summary>
    /// Carries an untyped payload; the receiver must know the concrete type.
    /// </summary>
    public class RequestEventArgs : EventArgs
    {
        public Object Data;
        public RequestEventArgs() {}
    }
}
