/*
 * Writes a zip archive entry by entry, exposed as a write-only Stream. CreateEntry finishes the
 * previous entry and starts one that copies the archive-level settings. Its header waits for the
 * first Write, or is written as an empty entry if the next CreateEntry or Dispose comes first.
 * Write feeds the compressor chain set up with the header. Dispose finishes the last entry, writes
 * the directory through ZipWriter.WriteArchive, and closes the output unless leaveOpen is set.
 * Many guard failures set faulted, and a faulted writer skips the directory on Dispose but still
 * closes streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Write-only stream that produces a zip archive entry by entry.
/// </summary>
internal sealed class SecondaryRecord : Stream
{
    private int versionNeeded;
    private Cursor2 encryptionMethod;
    private DeflateOptions creatorVersion;
    private CompressionMethod compressionType;
    private EntryState entryState;
    private EntryFlags entryFlags;
    internal string entryName;
    private string archiveComment;
    private Stream outputStream;
    private EntryAttributes currentEntry;
    internal Buffer3 archiveFormat;
    /// <summary>
    /// Holds entries whose headers are written, keyed by file name with ordinal comparison, so
    /// names differing only in case are distinct.
    /// </summary>
    private Dictionary<string, EntryAttributes> entries;
    private int entryCount;
    private Kind encodingMode;
    private bool leaveOpen;
    private bool disposed;
    private bool faulted;
    private bool entriesUsedZip64;
    private bool directoryUsedZip64;
    private CountingStream entryCountingStream;
    private Stream entryEncryptionStream;
    private Stream entryCompressionStream;
    private DeflateCompressor entryCompressor;
    /// <summary>
    /// Set by CreateEntry and cleared by WriteEntryHeader; true means the current entry has no
    /// header in the output yet.
    /// </summary>
    private bool headerPending;
    private string archiveName;
    private bool descriptorDisabled;
    internal Handle extraFields;
    private long dataOffset;
    private Encoding textEncoding = Encoding.GetEncoding(StringTable.Lookup(1231825821));
    private int bufferSize = 16;

    public SecondaryRecord(Stream stream)
        : this(stream, false)
    {
    }

    public SecondaryRecord(string fileName)
    {
        Stream stream = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
        this.Initialize(stream, false, fileName);
    }

    public SecondaryRecord(Stream stream, bool leaveOpen)
    {
        this.Initialize(stream, leaveOpen, null);
    }

    private void Initialize(Stream stream, bool leaveOpen, string name)
    {
        // An output that cannot be read is wrapped in a CountingStream; Dispose unwraps it to
        // reach the caller's stream.
        this.outputStream = stream.CanRead ? stream : new CountingStream(stream);
        this.SetCreatorVersion(DeflateOptions.Default);
        this.SetCompressionType(CompressionMethod.Deflate);
        this.entryState = EntryState.None;
        this.entries = new Dictionary<string, EntryAttributes>(StringComparer.Ordinal);
        this.archiveFormat = Buffer3.Never;
        this.leaveOpen = leaveOpen;
        this.SetEncryptionMethod(Cursor2.None);
        this.archiveName = name ?? StringTable.Lookup(1231816422);
        // -1 is one of the values SetDataOffset accepts below 65536.
        this.SetDataOffset(-1L);
    }

    public override string ToString()
    {
        return string.Format(StringTable.Lookup(1231846729), this.archiveName, this.leaveOpen);
    }

    public void SetEntryName(string value)
    {
        if (this.disposed)
        {
            this.faulted = true;
            throw new InvalidOperationException(StringTable.Lookup(1231846482));
        }

        // Null resets the state to None; a non-null name moves None up to Basic but keeps any
        // other state.
        this.entryName = value;
        if (this.entryName == null)
        {
            this.entryState = EntryState.None;
            return;
        }

        if (this.entryState == EntryState.None)
        {
            this.entryState = EntryState.Basic;
        }
    }

    public EntryState GetEntryState()
    {
        return this.entryState;
    }

    public void SetEntryState(EntryState value)
    {
        if (this.disposed)
        {
            this.faulted = true;
            throw new InvalidOperationException(StringTable.Lookup(1231846482));
        }

        // Unsupported is never stored; asking for it faults the writer.
        if (value == EntryState.Unsupported)
        {
            this.faulted = true;
            throw new InvalidOperationException(StringTable.Lookup(1231822039));
        }

        this.entryState = value;
    }

    public int GetVersionNeeded()
    {
        return this.versionNeeded;
    }

    public void SetVersionNeeded(int value)
    {
        this.versionNeeded = value;
    }

    public Cursor2 GetEncryptionMethod()
    {
        return this.encryptionMethod;
    }

    public void SetEncryptionMethod(Cursor2 value)
    {
        this.encryptionMethod = value;
    }

    public EntryFlags GetEntryFlags()
    {
        return this.entryFlags;
    }

    public void SetEntryFlags(EntryFlags value)
    {
        if (this.disposed)
        {
            this.faulted = true;
            throw new InvalidOperationException(StringTable.Lookup(1231846482));
        }

        this.entryFlags = value;
    }

    public DeflateOptions GetCreatorVersion()
    {
        return this.creatorVersion;
    }

    public void SetCreatorVersion(DeflateOptions value)
    {
        this.creatorVersion = value;
    }

    public CompressionMethod GetCompressionType()
    {
        return this.compressionType;
    }

    public void SetCompressionType(CompressionMethod value)
    {
        this.compressionType = value;
    }

    public string GetArchiveComment()
    {
        return this.archiveComment;
    }

    public void SetArchiveComment(string value)
    {
        if (this.disposed)
        {
            this.faulted = true;
            throw new InvalidOperationException(StringTable.Lookup(1231846482));
        }

        this.archiveComment = value;
    }

    public Buffer3 GetArchiveFormat()
    {
        return this.archiveFormat;
    }

    public void SetArchiveFormat(Buffer3 value)
    {
        if (this.disposed)
        {
            this.faulted = true;
            throw new InvalidOperationException(StringTable.Lookup(1231846482));
        }

        this.archiveFormat = value;
    }

    public bool UsesZip64()
    {
        return this.entriesUsedZip64 || this.directoryUsedZip64;
    }

    public bool IsDescriptorEnabled()
    {
        return !this.descriptorDisabled;
    }

    public void SetDescriptorDisabled(bool value)
    {
        // The argument is stored negated, so IsDescriptorEnabled afterwards returns exactly the
        // value passed in.
        this.descriptorDisabled = !value;
    }

    public bool IsUtf8Encoding()
    {
        // Reference comparison: only the shared Encoding.UTF8 instance counts, and only with mode
        // Always; another UTF8Encoding object gives false.
        return ReferenceEquals(this.textEncoding, Encoding.UTF8) && this.GetEncodingMode() == Kind.Always;
    }

    public void SetUtf8Encoding(bool value)
    {
        if (value)
        {
            this.textEncoding = Encoding.UTF8;
            this.encodingMode = Kind.Always;
            return;
        }

        // Turning UTF-8 off reverts to the default encoding and mode Never, not to any encoding
        // set earlier.
        this.textEncoding = GetDefaultEncoding();
        this.encodingMode = Kind.Never;
    }

    public Encoding GetExplicitEncoding()
    {
        // Null unless the mode is Always, as set by SetExplicitEncoding or SetUtf8Encoding(true).
        if (this.encodingMode == Kind.Always)
        {
            return this.textEncoding;
        }

        return null;
    }

    public void SetExplicitEncoding(Encoding value)
    {
        this.textEncoding = value;
        this.encodingMode = Kind.Always;
    }

    public Encoding GetTextEncoding()
    {
        return this.textEncoding;
    }

    public void SetTextEncoding(Encoding value)
    {
        // Changes the encoding without touching the mode, unlike SetExplicitEncoding.
        this.textEncoding = value;
    }

    public Kind GetEncodingMode()
    {
        return this.encodingMode;
    }

    public void SetEncodingMode(Kind value)
    {
        this.encodingMode = value;
    }

    public static Encoding GetDefaultEncoding()
    {
        return Encoding.GetEncoding(StringTable.Lookup(1231825821));
    }

    public void SetDataOffset(long value)
    {
        // Allowed values are 0, -1 and 65536 upward; for example, 1000 or -5 throws, while 70000
        // is kept.
        if (value != 0L && value != -1L && value < 65536L)
        {
            throw new ArgumentOutOfRangeException(StringTable.Lookup(1231846813));
        }

        this.dataOffset = value;
    }

    public long GetDataOffset()
    {
        return this.dataOffset;
    }

    public int GetBufferSize()
    {
        return this.bufferSize;
    }

    public void SetBufferSize(int value)
    {
        // The minimum is 4; the field starts at 16.
        if (value < 4)
        {
            throw new ArgumentOutOfRangeException(StringTable.Lookup(1231816235), StringTable.Lookup(1231826557));
        }

        this.bufferSize = value;
    }

    private void EnsureUniqueEntry(EntryAttributes entry)
    {
        // Sees every earlier entry, since CreateEntry finishes the previous entry, and so adds it
        // to entries, before this check.
        if (this.entries.ContainsKey(entry.GetFileName()))
        {
            this.faulted = true;
            throw new ArgumentException(string.Format(StringTable.Lookup(1231846891), entry.GetFileName()));
        }
    }

    internal Stream GetBaseStream()
    {
        return this.outputStream;
    }

    internal string GetArchiveName()
    {
        return this.archiveName;
    }

    public bool ContainsEntry(string name)
    {
        // The name is converted to entry form first. The entry just returned by CreateEntry is
        // found only after its header is written.
        return this.entries.ContainsKey(FileNames.ToZipEntryName(name));
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (this.disposed)
        {
            this.faulted = true;
            throw new InvalidOperationException(StringTable.Lookup(1231846482));
        }

        if (buffer == null)
        {
            this.faulted = true;
            throw new ArgumentNullException(StringTable.Lookup(1231846944));
        }

        if (this.currentEntry == null)
        {
            this.faulted = true;
            throw new InvalidOperationException(StringTable.Lookup(1231846935));
        }

        if (this.currentEntry.IsDirectory())
        {
            this.faulted = true;
            throw new InvalidOperationException(StringTable.Lookup(1231847018));
        }

        // The first Write writes the header as non-empty, even when count is 0.
        if (this.headerPending)
        {
            this.WriteEntryHeader(false);
        }

        if (count != 0)
        {
            this.entryCompressor.Write(buffer, offset, count);
        }
    }

    public EntryAttributes CreateEntry(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentNullException(StringTable.Lookup(1231847082));
        }

        if (this.disposed)
        {
            this.faulted = true;
            throw new InvalidOperationException(StringTable.Lookup(1231846482));
        }

        // Finishing the previous entry writes its data before this header and adds it to entries,
        // so the duplicate check can see it.
        this.FinishCurrentEntry();
        this.currentEntry = EntryAttributes.Create(name);
        this.currentEntry.Container = new ObjectAccessor(this);
        this.currentEntry.BitField |= 8;
        this.currentEntry.SetEntryTimes(DateTime.Now, DateTime.Now, DateTime.Now);
        // Settings are copied at creation, so later setter calls on the writer only reach entries
        // created afterwards.
        this.currentEntry.SetCreatorVersion(this.GetCreatorVersion());
        this.currentEntry.SetCompressionType(this.GetCompressionType());
        this.currentEntry.SetEntryName(this.entryName);
        this.currentEntry.SetEntryState(this.GetEntryState());
        this.currentEntry.SetTextEncoding(this.GetTextEncoding());
        this.currentEntry.SetEncodingMode(this.GetEncodingMode());
        // A name ending with the string-table suffix makes the entry a directory, which Write then
        // refuses.
        if (name.EndsWith(StringTable.Lookup(1231825145)))
        {
            this.currentEntry.MarkAsDirectory();
        }

        this.currentEntry.SetWindowsTimes((this.entryFlags & EntryFlags.WindowsTimes) != 0);
        this.currentEntry.SetUnixTimes((this.entryFlags & EntryFlags.UnixTimes) != 0);
        // A duplicate name throws and faults the writer.
        this.EnsureUniqueEntry(this.currentEntry);
        this.headerPending = true;
        return this.currentEntry;
    }

    private void WriteEntryHeader(bool emptyEntry)
    {
        this.entries.Add(this.currentEntry.GetFileName(), this.currentEntry);
        this.entryCount++;
        // While the format is still Never, at most 65534 entries fit: the 65535th header throws.
        if (this.entryCount > 65534 && this.archiveFormat == Buffer3.Never)
        {
            this.faulted = true;
            throw new InvalidOperationException(StringTable.Lookup(1231847057));
        }

        // Empty entries pass 99 to WriteHeader and 0 to PrepareOutputStreams; entries with data
        // pass 0 and -1.
        this.currentEntry.WriteHeader(this.outputStream, emptyEntry ? 99 : 0);
        this.currentEntry.PrepareEncryption();
        // Directories get no encryption header or output streams, so entryCompressor stays null;
        // Write rejects directories before using it.
        if (!this.currentEntry.IsDirectory())
        {
            this.currentEntry.WriteEncryptionHeader(this.outputStream);
            this.currentEntry.PrepareOutputStreams(
                this.outputStream,
                emptyEntry ? 0 : -1,
                out this.entryCountingStream,
                out this.entryEncryptionStream,
                out this.entryCompressionStream,
                out this.entryCompressor);
        }

        this.headerPending = false;
    }

    private void FinishCurrentEntry()
    {
        if (this.currentEntry != null)
        {
            if (this.headerPending)
            {
                this.WriteEntryHeader(true);
            }

            // Closes the entry's stream chain before CompleteEntry; the stream fields are then
            // cleared so the next entry starts with none.
            this.currentEntry.FinishOutputStreams(this.outputStream, this.entryCountingStream, this.entryEncryptionStream, this.entryCompressionStream, this.entryCompressor);
            this.currentEntry.CompleteEntry(this.outputStream);
            if (this.currentEntry.GetUsedZip64().HasValue)
            {
                // Zip64 use is OR-ed across entries; an entry reporting no value leaves the flag
                // unchanged.
                this.entriesUsedZip64 |= this.currentEntry.GetUsedZip64().Value;
            }

            this.entryCountingStream = null;
            this.entryEncryptionStream = this.entryCompressionStream = null;
            this.entryCompressor = null;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (this.disposed)
        {
            return;
        }

        if (disposing)
        {
            if (!this.faulted)
            {
                this.FinishCurrentEntry();
                this.directoryUsedZip64 = ZipWriter.WriteArchive(this.outputStream, this.entries.Values, 1u, this.archiveFormat, this.GetArchiveComment(), new ObjectAccessor(this));
            }
            Stream inner = null;
            CountingStream counting = this.outputStream as CountingStream;
            if (counting != null)
            {
                inner = counting.GetInnerStream();
                counting.Dispose();
            }
            else
            {
                inner = this.outputStream;
            }

            // leaveOpen applies only to the caller's stream; a CountingStream wrapper is disposed
            // either way.
            if (!this.leaveOpen)
            {
                inner.Dispose();
            }

            this.outputStream = null;
        }

        // Set on both paths, so a repeated Dispose returns at once.
        this.disposed = true;
    }

    public override bool CanRead
    {
        get { return false; }
    }

    public override bool CanSeek
    {
        get { return false; }
    }

    public override bool CanWrite
    {
        get { return true; }
    }

    public override long Length
    {
        get { throw new NotSupportedException(); }
    }

    public override long Position
    {
        // When the caller's stream cannot be read, the position comes from the CountingStream
        // wrapper.
        get { return this.outputStream.Position; }
        set { throw new NotSupportedException(); }
    }

    public override void Flush()
    {
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        throw new NotSupportedException(StringTable.Lookup(1231829787));
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        throw new NotSupportedException(StringTable.Lookup(1231847131));
    }

    public override void SetLength(long value)
    {
        throw new NotSupportedException();
    }
}
