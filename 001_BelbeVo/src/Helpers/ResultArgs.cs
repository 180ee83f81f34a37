using System;

namespace BelbeVo.Helpers
{
    /// <summary>
    /// What a DownloadData event carries: the data (null on error), a title and a message for
    /// the user, and what happened.
    /// </summary>
    public class ResultArgs : EventArgs
    {
        public ResultArgs(byte[] result, string title, string message, ToolsHelper.TypeEvent type)
        {
            Result = result;
            Title = title;
            Message = message;
            Type = type;
        }

        public byte[] Result { get; }
        public string Title { get; }
        public string Message { get; }
        public ToolsHelper.TypeEvent Type { get; }
    }
}
