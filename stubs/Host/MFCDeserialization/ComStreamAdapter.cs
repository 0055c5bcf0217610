// Stand-in for the host framework: a COM IStream over a System.IO.Stream, so the host's part can hand
// an old-format file (or a MemoryStream) to the MFC readers.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace torneTec.Visualization.Instruments.MFCDeserialization
{
    public class ComStreamAdapter : IStream
    {
        private readonly Stream stream;

        public ComStreamAdapter(Stream stream)
        {
            this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int total = 0;
            while (total < cb)
            {
                int n = stream.Read(pv, total, cb - total);
                if (n <= 0)
                {
                    break;
                }

                total += n;
            }

            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, total);
            }
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            stream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long position = stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, position);
            }
        }

        public void SetSize(long libNewSize)
        {
            stream.SetLength(libNewSize);
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            var buffer = new byte[4096];
            long copied = 0;
            while (copied < cb)
            {
                int n = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, cb - copied));
                if (n <= 0)
                {
                    break;
                }

                pstm.Write(buffer, n, IntPtr.Zero);
                copied += n;
            }

            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt64(pcbRead, copied);
            }

            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt64(pcbWritten, copied);
            }
        }

        public void Commit(int grfCommitFlags)
        {
            stream.Flush();
        }

        /// <summary>
        /// A simple IStream opened without transactions treats Revert as having no effect, but this
        /// stub throws NotSupportedException on every call.
        /// </summary>
        public void Revert()
        {
            throw new NotSupportedException("Transacted streams are not supported.");
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotSupportedException("Region locking is not supported.");
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotSupportedException("Region locking is not supported.");
        }

        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG
            {
                type = 2, // STGTY_STREAM
                cbSize = stream.Length,
            };
        }

        public void Clone(out IStream ppstm)
        {
            throw new NotSupportedException("Cloning is not supported.");
        }
    }
}
