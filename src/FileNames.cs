/*
 * Static helpers for archive handling: turning file-system paths into entry names, encoding names
 * with separately configured read and write encodings, reading little-endian 32-bit values and
 * scanning streams for them, packing and unpacking DOS date/time values, creating uniquely named
 * temporary files, and reading with timed retries. The regex and both encodings are built once in
 * the static constructor from table strings and shared by every call. The stream readers share
 * ReadInt32Core. The Try- and signature helpers swallow its StreamReadException and return 0 or
 * the last value read. FindSignature relies on TryReadInt32 using the same byte order it searches
 * for.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

internal static class FileNames
{
    private static Regex entryNameRegex;

    private static Encoding writeEncoding;

    private static Encoding readEncoding;

    /// <summary>
    /// Runs once, before the class is first used. If the platform rejects the pattern or an
    /// encoding name, the type initializer fails and every later call into this class throws
    /// TypeInitializationException.
    /// </summary>
    static FileNames()
    {
        entryNameRegex = new Regex(StringTable.Lookup(1231825840));
        writeEncoding = Encoding.GetEncoding(StringTable.Lookup(1231825821));
        readEncoding = Encoding.GetEncoding(StringTable.Lookup(1231825806));
    }

    /// <summary>
    /// Checks for the file first, so a missing file gives a FileNotFoundException carrying the
    /// path. The open allows ReadWrite and Delete sharing, so it does not conflict with other
    /// handles that hold the file for writing or deletion.
    /// </summary>
    public static long GetSharedFileLength(string path)
    {
        if (!File.Exists(path))
        {
            throw new FileNotFoundException(path);
        }
        FileShare fileShare = FileShare.ReadWrite;
        fileShare |= FileShare.Delete;
        using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, fileShare))
        {
            return fileStream.Length;
        }
    }

    /// <summary>
    /// Because of the Conditional attribute, calls compile to nothing unless the NETCF symbol is
    /// defined where they are made. On other builds the stream is not flushed through this method.
    /// </summary>
    [global::System.Diagnostics.Conditional("NETCF")]
    public static void FlushStream(Stream stream)
    {
        stream.Flush();
    }

    /// <summary>
    /// Runs after ToZipEntryName has turned backslashes into forward slashes. It drops a
    /// two-character prefix when the name starts with the looked-up string, then does a literal
    /// replacement, then the shared regex replacement, so the regex sees the already replaced text.
    /// </summary>
    private static string NormalizeEntryName(string name)
    {
        if (name.StartsWith(StringTable.Lookup(1231825906)))
        {
            name = name.Substring(2);
        }
        name = name.Replace(StringTable.Lookup(1231825915), StringTable.Lookup(1231825145));
        name = entryNameRegex.Replace(name, StringTable.Lookup(1231825889));
        return name;
    }

    /// <summary>
    /// Null or empty input is returned unchanged. A drive prefix is cut only when position 1 is ':'
    /// and position 2 is a backslash; for example, C:\data\a.txt becomes data/a.txt before the
    /// leading-string loop and NormalizeEntryName run.
    /// </summary>
    public static string ToZipEntryName(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return path;
        }
        if (path.Length >= 3 && path[1] == ':' && path[2] == '\\')
        {
            path = path.Substring(3);
        }
        path = path.Replace('\\', '/');
        // Removes one character per pass for as long as the path still starts with the looked-up
        // string.
        while (path.StartsWith(StringTable.Lookup(1231825145)))
        {
            path = path.Substring(1);
        }
        return NormalizeEntryName(path);
    }

    internal static byte[] ToBytes(string text, Encoding encoding)
    {
        return encoding.GetBytes(text);
    }

    /// <summary>
    /// Names are encoded here with writeEncoding but decoded by ToText with readEncoding. The two
    /// come from different table entries, so a round trip is only exact when both encodings agree
    /// on the characters involved.
    /// </summary>
    internal static byte[] ToBytes(string text)
    {
        return ToBytes(text, writeEncoding);
    }

    internal static string ToText(byte[] data)
    {
        return DecodeBytes(data, readEncoding);
    }

    /// <summary>
    /// Decodes the whole array. A null array throws NullReferenceException when Length is read.
    /// </summary>
    internal static string DecodeBytes(byte[] data, Encoding encoding)
    {
        return encoding.GetString(data, 0, data.Length);
    }

    /// <summary>
    /// Returns 0 both on a short read and when the four bytes really are zero, so callers cannot
    /// tell the two apart. The stream stays advanced by whatever bytes the failed read consumed.
    /// </summary>
    internal static int TryReadInt32(Stream stream)
    {
        int result = 0;
        try
        {
            result = ReadInt32Core(stream, StringTable.Lookup(1231825876));
        }
        catch (StreamReadException)
        {
        }
        return result;
    }

    /// <summary>
    /// From a start position P, it reads at P. If that value equals the first constant, it reads at
    /// P+16. If that is not the second constant, it reads at P+28, and if that still does not match
    /// it seeks back 24 and returns the value at P+8. A failed read leaves result at the last value
    /// read successfully, for example the first constant if the read at P+16 fails.
    /// </summary>
    internal static int ReadLocalHeaderSignature(Stream stream)
    {
        int result = 0;
        try
        {
            result = ReadInt32Core(stream, StringTable.Lookup(1231825876));
            if (result == 134695760)
            {
                stream.Seek(12L, SeekOrigin.Current);
                result = ReadInt32Core(stream, StringTable.Lookup(1231825876));
                if (result != 67324752)
                {
                    stream.Seek(8L, SeekOrigin.Current);
                    result = ReadInt32Core(stream, StringTable.Lookup(1231825876));
                    if (result != 67324752)
                    {
                        stream.Seek(-24L, SeekOrigin.Current);
                        result = ReadInt32Core(stream, StringTable.Lookup(1231825876));
                    }
                }
            }
        }
        catch (StreamReadException)
        {
        }
        return result;
    }

    internal static int ReadInt32(Stream stream)
    {
        return ReadInt32Core(stream, StringTable.Lookup(1231825882));
    }

    /// <summary>
    /// Assembles the value little-endian: bytes 01 02 00 00 give 1 + 2*256 = 513. A single Read
    /// that returns fewer than four bytes throws StreamReadException, even if more data would
    /// follow, and its message is formatted with the current Position.
    /// </summary>
    private static int ReadInt32Core(Stream stream, string message)
    {
        byte[] data = new byte[4];
        if (stream.Read(data, 0, data.Length) != data.Length)
        {
            throw new StreamReadException(string.Format(message, stream.Position));
        }
        return ((data[3] * 256 + data[2]) * 256 + data[1]) * 256 + data[0];
    }

    /// <summary>
    /// Searches forward from the current position for the four bytes that ReadInt32Core would turn
    /// into signature. The signature's low byte comes first in the stream, so signatureBytes[3] is
    /// the byte each buffer position is tested against.
    /// </summary>
    internal static long FindSignature(Stream stream, int signature)
    {
        byte[] signatureBytes;
        int index;
        int bytesRead;
        bool found;
        byte[] buffer;
        long startPosition = stream.Position;
        int bufferSize = 65536;
        signatureBytes = new byte[4];
        signatureBytes[0] = (byte)(signature >> 24);
        signatureBytes[1] = (byte)((signature & 0xFF0000) >> 16);
        signatureBytes[2] = (byte)((signature & 0xFF00) >> 8);
        signatureBytes[3] = (byte)(signature & 0xFF);
        buffer = new byte[bufferSize];
        bytesRead = 0;
        found = false;
        do
        {
            bytesRead = stream.Read(buffer, 0, buffer.Length);
            if (bytesRead == 0)
            {
                break;
            }
            for (index = 0; index < bytesRead; index++)
            {
                if (buffer[index] == signatureBytes[3])
                {
                    long position = stream.Position;
                    // After Read the stream sits at the end of the chunk, so moving by index -
                    // bytesRead lands on buffer[index]. The candidate is read straight from the
                    // stream, so a match that straddles two chunks is still found. On a mismatch
                    // the saved end-of-chunk position is restored before the scan goes on.
                    stream.Seek(index - bytesRead, SeekOrigin.Current);
                    found = (TryReadInt32(stream) == signature);
                    if (found)
                    {
                        break;
                    }
                    stream.Seek(position, SeekOrigin.Begin);
                }
            }
        }
        while (!found);
        // If nothing is found, the stream goes back to where the search began and -1 is returned.
        if (!found)
        {
            stream.Seek(startPosition, SeekOrigin.Begin);
            return -1L;
        }
        // The stream is left just past the signature, and the result is the signature's offset
        // from the starting point: start 100, signature at 140 and position 144 give 40.
        return stream.Position - startPosition - 4;
    }

    /// <summary>
    /// Local and unspecified times are shifted one hour toward the current daylight-saving state.
    /// An hour is taken off when now is in daylight time and time is not, an hour is added in the
    /// reverse case, and nothing changes when both agree. UTC values pass through unchanged.
    /// </summary>
    internal static DateTime AdjustForDaylightSaving(DateTime time)
    {
        if (time.Kind == DateTimeKind.Utc)
        {
            return time;
        }
        DateTime result = time;
        if (DateTime.Now.IsDaylightSavingTime() && !time.IsDaylightSavingTime())
        {
            result = time - new TimeSpan(1, 0, 0);
        }
        else if (!DateTime.Now.IsDaylightSavingTime() && time.IsDaylightSavingTime())
        {
            result = time + new TimeSpan(1, 0, 0);
        }
        return result;
    }

    /// <summary>
    /// Zero and 65535 are treated as no date and give 1 January 1995. Otherwise the high 16 bits
    /// hold the date (year-1980 in bits 9-15, month in 5-8, day in 0-4) and the low 16 bits the
    /// time (hour in 11-15, minute in 5-10, seconds/2 in 0-4). For example, date 0x5A21 and time
    /// 0x63C5 give 2025-01-01 12:30:10.
    /// </summary>
    internal static DateTime FromDosDateTime(int packedDateTime)
    {
        if (packedDateTime == 65535 || packedDateTime == 0)
        {
            return new DateTime(1995, 1, 1, 0, 0, 0, 0);
        }
        short packedTime = (short)packedDateTime;
        short packedDate = (short)((packedDateTime & 0xFFFF0000u) >> 16);
        int year = 1980 + ((packedDate & 0xFE00) >> 9);
        int month = (packedDate & 0x1E0) >> 5;
        int day = packedDate & 0x1F;
        int hour = (packedTime & 0xF800) >> 11;
        int minute = (packedTime & 0x7E0) >> 5;
        int second = (packedTime & 0x1F) * 2;
        // Overflowing fields roll into the next unit once. A seconds field of 30 gives 60, which
        // becomes second 0 of the next minute. An hour of 24 or more moves to hour 0 of the next
        // day, so the hour always ends up in 0-23.
        if (second >= 60)
        {
            minute++;
            second = 0;
        }
        if (minute >= 60)
        {
            hour++;
            minute = 0;
        }
        if (hour >= 24)
        {
            day++;
            hour = 0;
        }
        DateTime result = DateTime.Now;
        bool success = false;
        try
        {
            result = new DateTime(year, month, day, hour, minute, second, 0);
            success = true;
        }
        catch (ArgumentOutOfRangeException)
        {
            // A 1980 value with a zero month or day is retried as 1 January 1980 with the same
            // time, and failing that as midnight on that day.
            if (year == 1980 && (month == 0 || day == 0))
            {
                try
                {
                    result = new DateTime(1980, 1, 1, hour, minute, second, 0);
                    success = true;
                }
                catch (ArgumentOutOfRangeException)
                {
                    try
                    {
                        result = new DateTime(1980, 1, 1, 0, 0, 0, 0);
                        success = true;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }
                }
            }
            else
            {
                try
                {
                    // Other invalid dates are clamped to years 1980-2030, months 1-12, days 1-28
                    // and minutes and seconds 0-59 before one last try. Day 28 keeps every month
                    // valid, and the hour is already in range from the rollovers above.
                    while (year < 1980)
                    {
                        year++;
                    }
                    while (year > 2030)
                    {
                        year--;
                    }
                    while (month < 1)
                    {
                        month++;
                    }
                    while (month > 12)
                    {
                        month--;
                    }
                    while (day < 1)
                    {
                        day++;
                    }
                    while (day > 28)
                    {
                        day--;
                    }
                    while (minute < 0)
                    {
                        minute++;
                    }
                    while (minute > 59)
                    {
                        minute--;
                    }
                    while (second < 0)
                    {
                        second++;
                    }
                    while (second > 59)
                    {
                        second--;
                    }
                    result = new DateTime(year, month, day, hour, minute, second, 0);
                    success = true;
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
        }
        // Only when every attempt has failed is an ArchiveException raised, with a message built
        // from the fields as last adjusted.
        if (!success)
        {
            string s = string.Format(StringTable.Lookup(1231823889), year, month, day, hour, minute, second);
            throw new ArchiveException(string.Format(StringTable.Lookup(1231823969), s));
        }
        result = DateTime.SpecifyKind(result, DateTimeKind.Local);
        return result;
    }

    /// <summary>
    /// Reverses FromDosDateTime at two-second resolution: odd seconds are halved down, so 12:30:11
    /// packs the same as 12:30:10. Only the low seven bits of year - 1980 are kept.
    /// </summary>
    internal static int ToDosDateTime(DateTime time)
    {
        time = time.ToLocalTime();
        ushort packedDate = (ushort)((uint)(time.Day & 0x1F) | (uint)((time.Month << 5) & 0x1E0) | (uint)((time.Year - 1980 << 9) & 0xFE00));
        ushort packedTime = (ushort)((uint)((time.Second / 2) & 0x1F) | (uint)((time.Minute << 5) & 0x7E0) | (uint)((time.Hour << 11) & 0xF800));
        return packedDate << 16 | packedTime;
    }

    /// <summary>
    /// Makes up to three attempts, each with a fresh random name and FileMode.CreateNew, so an
    /// existing file is never opened. An IOException on the third attempt is rethrown. The caller
    /// owns the returned stream.
    /// </summary>
    public static void CreateTempFile(string folder, out Stream stream, out string fileName)
    {
        for (int i = 0; i < 3; i++)
        {
            try
            {
                fileName = Path.Combine(folder, GenerateTempFileName());
                stream = new FileStream(fileName, FileMode.CreateNew);
            }
            catch (IOException)
            {
                if (i == 2)
                {
                    throw;
                }
                continue;
            }
            return;
        }
        throw new IOException();
    }

    /// <summary>
    /// Takes the first eight characters of Path.GetRandomFileName, which are the random name before
    /// its dot, and wraps them in a table prefix and suffix.
    /// </summary>
    public static string GenerateTempFileName()
    {
        return StringTable.Lookup(1231824063) + Path.GetRandomFileName().Substring(0, 8) + StringTable.Lookup(1231824044);
    }

    /// <summary>
    /// Retries only an IOException whose HRESULT equals the constant below, and only when
    /// IsUnrestricted() on the new permission object returns true. Any other HRESULT is wrapped in
    /// a new IOException naming the file. When the permission check fails, the original exception
    /// is rethrown.
    /// </summary>
    internal static int ReadWithRetry(Stream stream, byte[] buffer, int offset, int count, string fileName)
    {
        int bytesRead = 0;
        bool done = false;
        int retries = 0;
        do
        {
            try
            {
                bytesRead = stream.Read(buffer, offset, count);
                done = true;
            }
            catch (IOException ex)
            {
                SecurityPermission permission = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
                if (permission.IsUnrestricted())
                {
                    uint hResult = GetHResult(ex);
                    if (hResult != 2147942433u)
                    {
                        throw new IOException(string.Format(StringTable.Lookup(1231824019), fileName), ex);
                    }
                    retries++;
                    if (retries > 10)
                    {
                        throw new IOException(string.Format(StringTable.Lookup(1231824118), fileName, offset), ex);
                    }
                    // The wait grows with each retry: 800 ms after the first and 5750 ms after the
                    // tenth, about 33 seconds in total. The eleventh failure throws without
                    // sleeping.
                    Thread.Sleep(250 + retries * 550);
                }
                else
                {
                    throw;
                }
            }
        }
        while (!done);
        return bytesRead;
    }

    private static uint GetHResult(Exception exception)
    {
        return (uint)System.Runtime.InteropServices.Marshal.GetHRForException(exception);
    }
}
