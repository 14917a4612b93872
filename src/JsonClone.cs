/*
 * Lists a directory's files matching a pattern, rejecting a null directory, and declares a
 * byte-array async operation that hands its callback and state to its base.
 */
using System;

internal sealed class FileListing
{
    public static System.Collections.Generic.IEnumerable<System.IO.FileInfo> GetFiles(System.IO.DirectoryInfo directory, string searchPattern)
    {
        if (directory is null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231883206));
        }

        // The whole array is built at this call, before the caller enumerates anything.
        return directory.GetFiles(searchPattern);
    }
}

internal sealed class ByteArrayAsyncResult : AsyncOperation<byte[]>
{
    public ByteArrayAsyncResult(AsyncCallback requestCallback, object state)
        : base(requestCallback, state)
    {
    }
}
