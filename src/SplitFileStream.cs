/*
 * Presents a series of numbered segment files as one Stream, either read in order or written with
 * a byte limit per segment. The reader moves to the next segment whenever a read stops exactly at
 * a segment's end, and it reads the last segment from the base path itself. The writer fills a
 * temp file in the target directory and renames it to its numbered segment path when the next
 * segment begins. SeekSegment can return to an earlier segment: it discards the later segments and
 * reopens the earlier file for rewriting. The remaining Stream members pass straight through to
 * the current segment's stream.
 */
using System;
using System.IO;

sealed class SplitFileStream : Stream
{
    // Fields
    enum OpenMode
    {
        None,
        ReadOnly,
        Write
    }
    /// <summary>
    /// Fixed by the factory method. Read, Write, SeekSegment and SetLength throw when called in the
    /// other mode.
    /// </summary>
    private OpenMode mode = OpenMode.None;

    /// <summary>
    /// Set to true before each mode or consistency exception this class throws.
    /// </summary>
    private bool failed;
    private string basePath;
    private string directory;
    private string currentPath;
    /// <summary>
    /// Temp file behind the segment being written. StartNewSegment renames it to the segment path,
    /// and SeekSegment points it at the reopened segment.
    /// </summary>
    private string tempPath;
    /// <summary>
    /// Zero-based index; the segment file names use index + 1.
    /// </summary>
    private uint segmentIndex;
    private uint segmentCount;
    private int segmentSize;
    private Stream stream;

    /// <summary>
    /// When set, Write never splits one buffer across two segments.
    /// </summary>
    private bool isSealed;

    private SplitFileStream()
    {
        failed = false;
    }

    public static SplitFileStream CreateReader(string path, uint firstSegment, uint segmentCount)
    {
        var result = new SplitFileStream
        {
            mode = OpenMode.ReadOnly
        };
        result.SetSegmentIndex(firstSegment);
        // segmentCount must be set before OpenSegment, because it decides whether the first
        // segment opened is the base path.
        result.segmentCount = segmentCount;
        result.basePath = path;
        result.OpenSegment();
        return result;
    }

    public static SplitFileStream CreateWriter(string path, int segmentSize)
    {
        var result = new SplitFileStream
        {
            mode = OpenMode.Write
        };
        result.SetSegmentIndex(0u);
        result.basePath = path;
        result.segmentSize = segmentSize;
        result.directory = Path.GetDirectoryName(path);
        SplitFileStream writer = result;
        // A path with no directory part is given the string-table entry as its directory, so temp
        // files have somewhere to go.
        if (writer.directory == "")
            writer.directory = StringTable.Lookup(1231831028);
        // Step 0 only opens the first temp file, since no earlier stream exists to finalize.
        writer.StartNewSegment(0u);
        return writer;
    }

    public static Stream OpenExisting(string path, uint segment)
    {
        // Builds the same name as GetSegmentPath, for one-based number segment + 1. It opens that
        // file read-write with no sharing, independent of any instance.
        return File.Open(string.Format(StringTable.Lookup(1231847118), Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path)), segment + 1u), FileMode.Open, FileAccess.ReadWrite, FileShare.None);
    }

    public bool IsSealed()
    {
        return isSealed;
    }

    public void SetSealed(bool value)
    {
        isSealed = value;
    }

    public uint GetSegmentIndex()
    {
        return segmentIndex;
    }

    private void SetSegmentIndex(uint value)
    {
        segmentIndex = value;
        // Clears the cached path so GetCurrentPath rebuilds it for the new index.
        currentPath = null;
    }

    public string GetCurrentPath()
    {
        if (currentPath == null)
        {
            currentPath = GetSegmentPath(GetSegmentIndex());
        }
        return currentPath;
    }

    public string GetTempPath()
    {
        return tempPath;
    }

    private string GetSegmentPath(uint index)
    {
        // The path is built from the base path's directory, its name without extension and the
        // one-based number, so index 0 yields number 1.
        return string.Format(StringTable.Lookup(1231847118), Path.Combine(Path.GetDirectoryName(basePath), Path.GetFileNameWithoutExtension(basePath)), index + 1u);
    }

    /// <summary>
    /// Returns the current index or the next one, never further ahead. For example, position 90,
    /// segmentSize 100 and count 20 give the next index.
    /// </summary>
    public uint GetSegmentIndexFor(int count)
    {
        if (stream.Position + count > segmentSize)
        {
            return GetSegmentIndex() + 1u;
        }
        return GetSegmentIndex();
    }

    public override string ToString()
    {
        return string.Format(StringTable.Lookup(1231847228), StringTable.Lookup(1231847194), GetCurrentPath(), mode.ToString(), Position);
    }

    private void OpenSegment()
    {
        if (stream != null)
        {
            stream.Dispose();
        }
        // On the last index the cached path becomes basePath itself. With 3 segments, index 2
        // reads basePath while indexes 0 and 1 read the numbered paths.
        if (GetSegmentIndex() + 1u == segmentCount)
        {
            currentPath = basePath;
        }
        stream = File.OpenRead(GetCurrentPath());
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (mode != OpenMode.ReadOnly)
        {
            failed = true;
            throw new InvalidOperationException(StringTable.Lookup(1231847283));
        }
        int total = stream.Read(buffer, offset, count);
        int read = total;
        // Loops while the bytes just read fall short of the bytes still wanted.
        while (read != count)
        {
            // A short read that did not reach the end of the segment is reported as an error, not
            // a segment boundary.
            if (stream.Position != stream.Length)
            {
                failed = true;
                throw new ArchiveException(string.Format(StringTable.Lookup(1231847248), GetCurrentPath()));
            }
            // On the last segment a short read is the true end of the data, so the partial total
            // is returned.
            if (GetSegmentIndex() + 1u == segmentCount)
            {
                return total;
            }
            uint index = GetSegmentIndex();
            SetSegmentIndex(index + 1u);
            OpenSegment();
            // For example, count 100 with 30 bytes left in the segment moves offset forward by 30
            // and asks the next segment for the remaining 70.
            offset += read;
            count -= read;
            read = stream.Read(buffer, offset, count);
            total += read;
        }
        return total;
    }

    /// <summary>
    /// Finalizes the current segment first: its stream is closed, any file already at its path is
    /// deleted, and the temp file is moved there. Only then does the index advance by step and a
    /// new temp file open.
    /// </summary>
    private void StartNewSegment(uint step)
    {
        if (stream != null)
        {
            stream.Dispose();
            if (File.Exists(GetCurrentPath()))
            {
                File.Delete(GetCurrentPath());
            }
            File.Move(tempPath, GetCurrentPath());
        }
        if (step > 0u)
        {
            SetSegmentIndex(GetSegmentIndex() + step);
        }
        FileNames.CreateTempFile(directory, out stream, out tempPath);
        // Only the first segment begins with the 4-byte BitConverter form of a fixed integer,
        // written in machine byte order before any caller data.
        if (GetSegmentIndex() == 0u)
        {
            stream.Write(BitConverter.GetBytes(134695760), 0, 4);
        }
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (mode != OpenMode.Write)
        {
            failed = true;
            throw new InvalidOperationException(StringTable.Lookup(1231847349));
        }
        if (!IsSealed())
        {
            // Fills each segment exactly to segmentSize. With position 90, size 100 and count 25,
            // 10 bytes finish this segment, a new segment starts, and the remaining 15 are written
            // there.
            while (stream.Position + count > segmentSize)
            {
                int chunk = segmentSize - (int)stream.Position;
                stream.Write(buffer, offset, chunk);
                StartNewSegment(1u);
                count -= chunk;
                offset += chunk;
            }
        }
        else if (stream.Position + count > segmentSize)
        {
            // In sealed mode the whole buffer moves to the next segment instead of being split, so
            // the previous segment can end short of segmentSize.
            StartNewSegment(1u);
        }
        stream.Write(buffer, offset, count);
    }

    public long SeekSegment(uint segment, long offset)
    {
        if (mode != OpenMode.Write)
        {
            failed = true;
            throw new ArchiveException(StringTable.Lookup(1231847315));
        }
        if (segment == GetSegmentIndex())
        {
            // Within the current segment this is a plain seek.
            return stream.Seek(offset, SeekOrigin.Begin);
        }
        // The temp file holding unfinalized writes for the current segment is deleted, not
        // renamed.
        if (stream != null)
        {
            stream.Dispose();
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }
        }
        // Deletes the finalized segments strictly between the target and the current one. Going
        // from index 4 to 1 deletes segments 3 and 2; segment 4 existed only as the temp file
        // removed above.
        for (uint index = GetSegmentIndex() - 1u; index > segment; index--)
        {
            string path = GetSegmentPath(index);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        SetSegmentIndex(segment);
        // Renames the target segment's file to a fresh temp name in the same directory. Up to
        // three attempts are made on IOException, and the third failure is rethrown.
        for (int attempt = 0; attempt < 3; attempt++)
        {
            try
            {
                tempPath = Path.Combine(Path.GetDirectoryName(GetCurrentPath()), FileNames.GenerateTempFileName());
                File.Move(GetCurrentPath(), tempPath);
            }
            catch (IOException)
            {
                if (attempt == 2)
                {
                    throw;
                }
                continue;
            }
            break;
        }
        // FileMode.Open keeps the existing contents, so writes after the seek overwrite from
        // offset onward.
        stream = new FileStream(tempPath, FileMode.Open);
        return stream.Seek(offset, SeekOrigin.Begin);
    }

    public override bool CanRead => mode == OpenMode.ReadOnly && stream != null && stream.CanRead;
    public override bool CanSeek => stream != null && stream.CanSeek;
    public override bool CanWrite => mode == OpenMode.Write && stream != null && stream.CanWrite;
    public override void Flush()
    {
        stream.Flush();
    }

    /// <summary>
    /// Length and Position refer to the current segment only, not the whole series.
    /// </summary>
    public override long Length => stream.Length;
    public override long Position { get => stream.Position; set => stream.Position = value; }
    public override long Seek(long offset, SeekOrigin origin)
    {
        return stream.Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
        if (mode != OpenMode.Write)
        {
            failed = true;
            throw new InvalidOperationException();
        }
        stream.SetLength(value);
    }

    /// <summary>
    /// Only the inner stream is disposed here. base.Dispose sits in finally so it runs even if that
    /// throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        try
        {
            if (stream != null)
            {
                stream.Dispose();
            }
        }
        finally
        {
            base.Dispose(disposing);
        }
    }
}
