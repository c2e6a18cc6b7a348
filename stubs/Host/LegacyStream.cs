// Stand-in of the host program: a read-only COM IStream over the archive bytes of an older layout.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

namespace torneTec.Visualization.Host
{
    internal class LegacyStream : IStream
    {
        private readonly Stream m_Stream;

        public LegacyStream(Stream stream)
        {
            m_Stream = stream;
        }

        // Reads up to cb bytes; fewer (0 at the end) only when the stream ends.
        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int done = 0;
            int read;
            while (done < cb && (read = m_Stream.Read(pv, done, cb - done)) > 0)
            {
                done += read;
            }
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, done);
            }
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long position = m_Stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, position);
            }
        }

        /// <summary>
        /// Fills only type and size and ignores grfStatFlag: no name comes back even where
        /// IStream's default flag asks for one.
        /// </summary>
        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG { type = 2, cbSize = m_Stream.Length };
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            throw new NotSupportedException();
        }

        public void SetSize(long libNewSize)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            throw new NotSupportedException();
        }

        public void Commit(int grfCommitFlags)
        {
        }

        public void Revert()
        {
            throw new NotSupportedException();
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotSupportedException();
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotSupportedException();
        }

        public void Clone(out IStream ppstm)
        {
            throw new NotSupportedException();
        }
    }
}
