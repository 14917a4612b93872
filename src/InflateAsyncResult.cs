/*
 * Asynchronous operation over archive item views that also carries an int result code, stored by
 * SetResult and returned by GetResult2.
 */
using System;
using System.Collections.Generic;

internal sealed class InflateAsyncResult : AsyncOperation<IEnumerable<ArchiveItemView>>
{
    private int resultCode;
    public InflateAsyncResult(AsyncCallback callback, object state) : base(callback, state)
    {
    }
    public int GetResult2()
    {
        return this.resultCode;
    }
    private void StoreResultCode(int value)
    {
        this.resultCode = value;
    }
    internal void SetResult(int value)
    {
        this.StoreResultCode(value);
    }
}
