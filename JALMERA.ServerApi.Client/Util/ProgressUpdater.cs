/*
 * Relays download progress as an event: each SetBytesReceived call raises ProgressChanged with the
 * running byte count, and does nothing when no handler is attached.
 */
using System;

namespace JALMERA.ServerApi.Client.Util
{
    public class ProgressUpdater
    {
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public void SetBytesReceived(long byteCount)
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(byteCount));
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(long byteCount)
            {
                BytesReceived = byteCount;
            }

            public long BytesReceived { get; }
        }
    }
}
