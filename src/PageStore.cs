using System;
using System.IO;

/// <summary>
/// A numbered store of pages.
/// </summary>
internal sealed class PageStore
{
    private Page[] waveStore;
    private ushort storeWord;

    public PageStore()
    {
        // Slot 0 is never filled. Pages are numbered from 1, and storeWord holds both the highest
        // index used and the page count.
        InitializeStore();
    }

    private void InitializeStore()
    {
        waveStore = new Page[64000];
        var waveData = new Page(128, 8);
        AddPage(waveData);
        // Zeroing after AddPage keeps the default page in slot 1 but leaves the store counted as
        // empty. Save then refuses, and the next AddPage overwrites that slot.
        this.storeWord = 0;
    }

    /// <summary>
    /// Returns the next available index in the store.
    /// </summary>
    /// <returns></returns>
    public ushort NextIndex()
    {
        return (ushort)(this.storeWord + 1);
    }

    public ushort CurrentIndex()
    {
        if (storeWord > 64000)
        {
            storeWord = 0;
        }
        return storeWord;
    }

    public Page GetPage(ushort word)
    {
        // Indexes up to storeWord are returned, so index 0 gives the unused null slot.
        if (word <= storeWord)
        {
            return waveStore[(int)word];
        }
        return null;
    }

    /// <summary>
    /// Whether or not the store already contains the maximum number of pages.
    /// </summary>
    public bool IsFull()
    {
        // A full store has pages in slots 1 through the array's last slot (63999 unless Grow has
        // been called).
        return this.storeWord >= waveStore.Length - 1;
    }

    public void Grow(int bytes)
    {
        Array.Resize(ref waveStore, waveStore.Length + bytes);
    }

    public void AddPage(Page data)
    {
        if (!this.IsFull())
        {
            this.storeWord++;
            waveStore[storeWord] = data;
        }
    }

    /// <summary>
    /// Clear all the pages and garbage collect. 
    /// </summary>
    internal void Reset()
    {
        Array.Clear(waveStore, 0, waveStore.Length);
        this.InitializeStore();
        GC.Collect();
    }

    /// <summary>
    /// The signature of the current file format.
    /// </summary>
    /// <returns>The string saved at the start of the file.</returns>
    private string FileTypeSign()
    {
        string s = StringTable.Lookup(1231884192);
        byte b = 2;
        return s + b.ToString(StringTable.Lookup(1231842370));
    }

    /// <summary>
    /// The signature of the earlier file format, which stores no date or model.
    /// </summary>
    private string FileTypeSignOld()
    {
        return StringTable.Lookup(1231884271);
    }

    /// <summary>
    /// Replace the store with the pages from the given file path.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public bool Load(string filePath)
    {
        BinaryReader binaryReader;
        FileStream fileStream = null;
        try
        {
            fileStream = new FileStream(filePath, FileMode.Open);
            binaryReader = new BinaryReader(fileStream);
            try
            {
                // Clear file stream (Cancels file stream Close at finish).
                fileStream = null;

                // First string of the file determines if this is a valid store file.
                string fileSignature = binaryReader.ReadString();
                if (fileSignature != FileTypeSign() && fileSignature != FileTypeSignOld())
                {
                    return false;
                }

                // Reset runs only after the signature check, so a file of the wrong type leaves
                // the current store unchanged.
                Reset();

                // The count is taken from the file without a bound check. More than 63999 pages
                // overflows the array unless it has been grown.
                storeWord = binaryReader.ReadUInt16();

                for (ushort i = 1; i <= storeWord; i++)
                {
                    binaryReader.ReadUInt16();  // Read but ignore the page number in the stream

                    // Set the page in store for this index to be a new Page object.
                    var waveData = new Page(128, 8);
                    waveStore[i] = waveData;
                    if (fileSignature == FileTypeSignOld())
                    {
                        // Files in the old format carry no date or model. Their pages get a fixed
                        // date and keep the default model.
                        waveData.SetCreated(new DateTime(2000, 1, 1));
                    }
                    else
                    {
                        int saveDateTime = binaryReader.ReadInt32();
                        string dateTime = binaryReader.ReadString();
                        // The date is parsed only when the stored length matches the string.
                        // Otherwise the page keeps its creation time.
                        if (dateTime.Length == saveDateTime && saveDateTime > 0)
                        {
                            // Parsing uses the current culture, so a date saved under another
                            // culture can throw here.
                            waveData.SetCreated(DateTime.Parse(dateTime));
                        }
                        waveData.SetModel((ChartMath.DeviceModel)binaryReader.ReadByte());
                    }

                    // Read 8 rows of 128 bytes.
                    for (int j = 0; j < 8; j++)
                    {
                        for (int k = 0; k < 128; k++)
                        {
                            waveData.data[k + 128 * j] = binaryReader.ReadByte();
                        }
                    }
                }
            }
            finally
            {
                binaryReader.Dispose();
            }
        }
        finally
        {
            if (fileStream != null)
            {
                fileStream.Dispose();
            }
        }
        return true;
    }

    /// <summary>
    /// Write the store to a local file.
    /// </summary>
    /// <param name="store">The file path to save the store to.</param>
    /// <returns>Boolean success of writing the store to file.</returns>
    public bool Save(string store)
    {
        // A store with no pages counted is never written.
        if (storeWord <= 0)
        {
            return false;
        }
        FileStream fileStream = null;
        BinaryWriter binaryWriter;
        ushort word;
        try
        {
            fileStream = new FileStream(store, FileMode.Create);
            binaryWriter = new BinaryWriter(fileStream);
            try
            {
                fileStream = null;
                // Each page record holds its number, date length, date string, model byte and 1024
                // data bytes. Load reads the fields in this same order.
                binaryWriter.Write(FileTypeSign());
                binaryWriter.Write(storeWord);
                for (word = 1; word <= storeWord; word++)
                {
                    binaryWriter.Write(word);

                    string created = GetPage(word).GetCreated().ToString(StringTable.Lookup(1231842442));

                    binaryWriter.Write(created.Length);
                    binaryWriter.Write(created);
                    binaryWriter.Write((byte)GetPage(word).GetModel());
                    for (int i = 0; i < 8; i++)
                    {
                        for (int j = 0; j < 128; j++)
                        {
                            binaryWriter.Write(GetPage(word).GetByte(j + 128 * i));
                        }
                    }
                }
            }
            finally
            {
                binaryWriter.Dispose();
            }
        }
        finally
        {
            if (fileStream != null)
            {
                fileStream.Dispose();
            }
        }
        return true;
    }
}
