using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace SydaRex.Util.Communication
{
    // TCP 또는 NamedPipe통신을 하기위한 추상 클래스, details of implementation에서 상세히 구현되어 있음.
    public abstract class CommunicationObject
    {
        /// <summary>
        /// Restricts deserialization to CommunicationObject subtypes, primitives, enums and
        /// strings, so a payload naming any other type fails.
        /// </summary>
        private sealed class AllowedTypesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !(typeof(CommunicationObject).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum || type == typeof(string)))
                {
                    throw new SerializationException("Type not allowed: " + typeName);
                }
                return type;
            }
        }

        /// <summary>
        /// 역직렬화
        /// </summary>
        /// <typeparam name="T">Object를 상속받는 클래스명을 지정하여야 함</typeparam>
        /// <param name="value">역질렬화 할 것</param>
        /// <returns></returns>
        public static T Deserialize<T>(byte[] value)
        {
            T result = default(T);
            if (value == null)
            {
                SydaRex.Util.CalmeVo.LogVerbose("Value is null");
                return default(T);
            }

            try
            {
                using (MemoryStream memStream = new MemoryStream(value))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new AllowedTypesBinder();
                    result = (T)bf.Deserialize(memStream);
                }
            }
            catch (Exception ex)
            {
                SydaRex.Util.CalmeVo.LogVerbose("Exception in Deserialize(). " + ex.Message);
                SydaRex.Util.CalmeVo.LogVerbose(ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// 직렬화
        /// </summary>
        /// <typeparam name="T">Object를 상속받는 클래스명을 지정하여야 함</typeparam>
        /// <param name="obj">직렬화 할 것</param>
        /// <returns></returns>
        public static byte[] Serialize<T>(T obj)
        {
            byte[] bytes = null;

            try
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(memStream, obj);

                    // GetBuffer returns the whole internal array, which may be larger than the
                    // written data, so only Position bytes are copied.
                    bytes = new byte[memStream.Position];
                    byte[] buffer = memStream.GetBuffer();
                    Array.Copy(buffer, bytes, memStream.Position);
                }
            }
            catch (Exception ex)
            {
                SydaRex.Util.CalmeVo.LogVerbose("Exception in Serialize(). " + ex.Message);
                SydaRex.Util.CalmeVo.LogVerbose(ex.StackTrace);
            }

            return bytes;
        }
    }
}
