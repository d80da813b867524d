using SydaRex.Util.Communication;
using System;
using System.Runtime.Serialization;

namespace SydaRex.Util.Model
{
    /// <summary>
    /// A request type plus value sent from the service to the app; custom serialization fixes the
    /// field names "ReqType" and "Value".
    /// </summary>
    [Serializable]
    public class UwpRequest : CommunicationObject, ISerializable
    {
        public Int32 ReqType;
        public Int32 Value;

        public UwpRequest()
        {
        }

        /// <summary>
        /// Deserialization constructor; the names read must match those written in GetObjectData.
        /// </summary>
        public UwpRequest(SerializationInfo info, StreamingContext context)
        {
            ReqType = info.GetInt32("ReqType");
            Value = info.GetInt32("Value");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ReqType", ReqType);
            info.AddValue("Value", Value);
        }
    }
}
