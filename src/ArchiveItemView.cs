/*
 * Wraps one archive entry together with its path inside an archive. The attribute, time and
 * permission accessors read and write the KeyBlob entry directly, while WriteEntry, Rename and
 * Save hand the path and entry to the IZipArchive. Setters change only the in-memory entry, and
 * apart from SetMode nothing reaches the archive until Save is called.
 */
using System;
using System.Globalization;

internal sealed class ArchiveItemView
{
    private readonly IZipArchive archive;
    private KeyBlob entry;
    private string fullPath;
    private string fileName;

    /// <summary>
    /// The arguments are checked in the order archive, entry, path, so when several are null the
    /// archive error wins. A null archive raises ProtocolException2 rather than
    /// ArgumentNullException.
    /// </summary>
    internal ArchiveItemView(IZipArchive archive, string path, KeyBlob entry)
    {
        if (archive == null)
        {
            throw new ProtocolException2(StringTable.Lookup(1231909948));
        }
        if (entry == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231902787));
        }
        if (path == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231902902));
        }
        this.archive = archive;
        SetEntry(entry);
        // The file name is the text after the last '/'. With no '/', LastIndexOf gives -1 and the
        // whole path is kept: "docs/a.txt" gives "a.txt", "a.txt" stays "a.txt", and "docs/" gives
        // an empty name.
        SetFileName(path.Substring(path.LastIndexOf('/') + 1));
        SetFullPath(path);
    }

    /// <summary>
    /// Returns the live entry object, so changes made through it are the same ones Save writes.
    /// </summary>
    public KeyBlob GetEntry()
    {
        return entry;
    }

    private void SetEntry(KeyBlob value)
    {
        entry = value;
    }

    public string GetFullPath()
    {
        return fullPath;
    }

    private void SetFullPath(string value)
    {
        fullPath = value;
    }

    public string GetFileName()
    {
        return fileName;
    }

    private void SetFileName(string value)
    {
        fileName = value;
    }

    public DateTime GetModifiedTime()
    {
        return GetEntry().GetModifiedTime();
    }

    public void SetModifiedTime(DateTime value)
    {
        GetEntry().SetModifiedTime(value);
    }

    public DateTime GetCreationTime()
    {
        return GetEntry().GetCreationTime();
    }

    public void SetCreationTime(DateTime value)
    {
        GetEntry().SetCreationTime(value);
    }

    /// <summary>
    /// Converts the stored value with ToUniversalTime, which treats a DateTime of Unspecified kind
    /// as local time.
    /// </summary>
    public DateTime GetModifiedTimeUtc()
    {
        return GetEntry().GetModifiedTime().ToUniversalTime();
    }

    /// <summary>
    /// The value is turned to local time before it is stored, so the entry keeps local times.
    /// ToLocalTime treats a value of Unspecified kind as UTC.
    /// </summary>
    public void SetModifiedTimeFromLocal(DateTime value)
    {
        GetEntry().SetModifiedTime(value.ToLocalTime());
    }

    public DateTime GetCreationTimeUtc()
    {
        return GetEntry().GetCreationTime().ToUniversalTime();
    }

    public void SetCreationTimeFromLocal(DateTime value)
    {
        GetEntry().SetCreationTime(value.ToLocalTime());
    }

    public long GetLength()
    {
        return GetEntry().GetLength();
    }

    public int GetVersionNeeded()
    {
        return GetEntry().GetVersionNeeded();
    }

    public void SetVersionNeeded(int value)
    {
        GetEntry().SetVersionNeeded(value);
    }

    public int GetRawFlags()
    {
        return GetEntry().GetRawFlags();
    }

    public void SetRawFlags(int value)
    {
        GetEntry().SetRawFlags(value);
    }

    public bool GetEncrypted()
    {
        return GetEntry().GetEncrypted();
    }

    public bool GetDataDescriptor()
    {
        return GetEntry().GetDataDescriptor();
    }

    public bool GetUnicode()
    {
        return GetEntry().GetUnicode();
    }

    public bool GetText()
    {
        return GetEntry().GetText();
    }

    public bool GetFolder()
    {
        return GetEntry().GetFolder();
    }

    public bool GetHidden()
    {
        return GetEntry().GetHidden();
    }

    public bool GetSystem()
    {
        return GetEntry().GetSystem();
    }

    public bool GetArchived()
    {
        return GetEntry().GetArchived();
    }

    public void SetArchived(bool value)
    {
        GetEntry().SetArchived(value);
    }

    public bool GetReadOnly()
    {
        return GetEntry().GetReadOnly();
    }

    public void SetReadOnly(bool value)
    {
        GetEntry().SetReadOnly(value);
    }

    public bool GetExecutable()
    {
        return GetEntry().GetExecutable();
    }

    public void SetExecutable(bool value)
    {
        GetEntry().SetExecutable(value);
    }

    public bool GetOwnerRead()
    {
        return GetEntry().GetOwnerRead();
    }

    public void SetOwnerRead(bool value)
    {
        GetEntry().SetOwnerRead(value);
    }

    public bool GetOwnerWrite()
    {
        return GetEntry().GetOwnerWrite();
    }

    public void SetOwnerWrite(bool value)
    {
        GetEntry().SetOwnerWrite(value);
    }

    public bool GetGroupRead()
    {
        return GetEntry().GetGroupRead();
    }

    public void SetGroupRead(bool value)
    {
        GetEntry().SetGroupRead(value);
    }

    public bool GetGroupWrite()
    {
        return GetEntry().GetGroupWrite();
    }

    public void SetGroupWrite(bool value)
    {
        GetEntry().SetGroupWrite(value);
    }

    public bool GetOtherRead()
    {
        return GetEntry().GetOtherRead();
    }

    public void SetOtherRead(bool value)
    {
        GetEntry().SetOtherRead(value);
    }

    public bool GetOtherWrite()
    {
        return GetEntry().GetOtherWrite();
    }

    public void SetOtherWrite(bool value)
    {
        GetEntry().SetOtherWrite(value);
    }

    /// <summary>
    /// Unlike the other setters, this one persists at once by calling Save after changing the
    /// entry.
    /// </summary>
    public void SetMode(short mode)
    {
        GetEntry().SetMode(mode);
        Save();
    }

    public void WriteEntry()
    {
        if (GetFolder())
        {
            archive.RemoveDirectory(GetFullPath());
            return;
        }
        archive.CreateDirectory(GetFullPath());
    }

    /// <summary>
    /// After the copy, the view takes its paths from the archive's normalized form of newPath
    /// rather than the raw argument, so GetFullPath may differ from what was passed.
    /// </summary>
    public void Rename(string newPath)
    {
        if (newPath == null)
        {
            throw new ArgumentNullException(StringTable.Lookup(1231902909));
        }
        archive.CopyFile(GetFullPath(), newPath);
        string normalized = archive.GetNormalizedPath(newPath);
        SetFileName(normalized.Substring(normalized.LastIndexOf('/') + 1));
        SetFullPath(normalized);
    }

    /// <summary>
    /// Writes the current entry under the current full path; call it after the plain setters, which
    /// change only the in-memory entry.
    /// </summary>
    public void Save()
    {
        archive.WriteFile(GetFullPath(), GetEntry());
    }

    /// <summary>
    /// Formats the name, length, version, flags and both times with the current culture, so dates
    /// and numbers read differently per locale.
    /// </summary>
    public override string ToString()
    {
        return string.Format(CultureInfo.CurrentCulture, StringTable.Lookup(1231902880), GetFileName(), GetLength(), GetVersionNeeded(), GetRawFlags(), GetModifiedTime(), GetCreationTime());
    }
}
