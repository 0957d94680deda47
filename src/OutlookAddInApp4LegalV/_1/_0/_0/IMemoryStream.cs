/*
 * Adapts an in-memory byte buffer to the COM IStream interface by forwarding each call to the
 * inherited MemoryStream members, so native and managed code share one buffer and one position.
 * Counts and positions go back through optional out-pointers, written only when non-zero. Writes
 * leave the position at the end, so a reader must seek back first.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

namespace OutlookAddInApp4LegalV._1._0._0
{
    /// <summary>
    /// A MemoryStream that is also a COM IStream, so the MIME converter can write into it.
    /// </summary>
    class IMemoryStream : MemoryStream, IStream
    {
        void IStream.Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            // Near the end of the buffer this returns fewer than cb bytes, and that actual count
            // is what pcbRead receives.
            int read = Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, read);
            }
        }

        void IStream.Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                // MemoryStream grows as needed and writes every byte or throws, so cb is reported.
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }

        // dwOrigin is STREAM_SEEK_SET/CUR/END, the same values as SeekOrigin.
        void IStream.Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // With origin 2 and move -4 on a 10-byte stream, the position becomes 6.
            long position = Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, position);
            }
        }

        void IStream.SetSize(long libNewSize)
        {
            SetLength(libNewSize);
        }

        void IStream.CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            // The buffer holds only the bytes left: with cb 100, Length 30 and Position 25, it
            // holds 5, and a position past the end gives 0.
            byte[] buffer = new byte[Math.Max(0, Math.Min(cb, Length - Position))];
            int read = Read(buffer, 0, buffer.Length);
            pstm.Write(buffer, read, IntPtr.Zero);
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt64(pcbRead, read);
            }
            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt64(pcbWritten, read);
            }
        }

        // Memory has nothing to flush.
        void IStream.Commit(int grfCommitFlags)
        {
        }

        void IStream.Revert()
        {
            throw new NotImplementedException();
        }

        void IStream.LockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException();
        }

        void IStream.UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException();
        }

        void IStream.Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            // Only type, size and mode are set; other fields keep their defaults.
            pstatstg = new STATSTG();
            pstatstg.type = 2; // STGTY_STREAM
            pstatstg.cbSize = Length;
            pstatstg.grfMode = 2; // STGM_READWRITE
        }

        void IStream.Clone(out IStream ppstm)
        {
            throw new NotImplementedException();
        }
    }
}
