/*
 * Defines the EventArgs types for opening, playing, pausing, stopping and closing a file, and for
 * reporting an error. Only the open and error types carry data: a file name or an error number,
 * each set once in the constructor.
 */
using System;

namespace Media
{
    public class OpenFileEventArgs : EventArgs
    {
        public readonly string FileName;
        public OpenFileEventArgs(string filename)
        {
            FileName = filename;
        }
    }

    public class PlayFileEventArgs : EventArgs
    {
        public PlayFileEventArgs() { }
    }
    public class PauseFileEventArgs : EventArgs
    {
        public PauseFileEventArgs() { }
    }

    public class StopFileEventArgs : EventArgs
    {
        public StopFileEventArgs() { }
    }
    
    public class CloseFileEventArgs : EventArgs
    {
        public CloseFileEventArgs() { }
    }
    
    public class ErrorEventArgs : EventArgs
    {
        public readonly long ErrNum;
        public ErrorEventArgs(long Err)
        {
            ErrNum = Err;
        }
    }
}
