using System;

internal sealed class CacheException : ItemEventArgs
{
    private Exception innerException;

    private CacheException()
    {
    }

    /// <summary>
    /// The only way to build one, so the target is always CacheError.
    /// </summary>
    internal static CacheException Create(string text, EntryAttributes source, Exception exception)
    {
        CacheException result = new CacheException();
        result.SetTarget(EntryKind.CacheError);
        result.SetText(text);
        result.SetSource(source);
        result.innerException = exception;
        return result;
    }

    public Exception GetInnerException()
    {
        return innerException;
    }

    public string GetMessage()
    {
        // The message comes from the source, not from the text or the inner exception.
        return GetSource().fdp();
    }
}
