/*
 * Pairs an unmanaged data pointer with its byte count in one immutable value set by the
 * constructor.
 */
using System;

namespace SydaRex.CoreAudioWrapper.Wrapper
{
    public readonly struct BLOB
    {
        public readonly UInt64 cbSize;
        public readonly IntPtr blobData;

        public BLOB(UInt64 size, IntPtr data)
        {
            this.cbSize = size;
            this.blobData = data;
        }
    }

}
