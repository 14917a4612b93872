/*
 * Holds a byte block with a creation time and device model. Both constructors stamp the current
 * time and MODEL_NONE, but only the sized constructor or a successful TryParse allocates data, so
 * data stays null after the parameterless constructor.
 */
using System;

/// <summary>
/// A block of bytes with its creation time and device model.
/// </summary>
internal sealed class Page
{
    private DateTime created;
    private ChartMath.DeviceModel model;
    public byte[] data;

    public Page(int rows, int columns)
    {
        created = DateTime.Now;
        SetModel(ChartMath.DeviceModel.MODEL_NONE);
        Allocate(rows, columns);
    }

    public Page()
    {
        created = DateTime.Now;
        SetModel(ChartMath.DeviceModel.MODEL_NONE);
    }

    public DateTime GetCreated()
    {
        return created;
    }

    public void SetCreated(DateTime value)
    {
        created = value;
    }

    public ChartMath.DeviceModel GetModel()
    {
        return model;
    }

    public void SetModel(ChartMath.DeviceModel value)
    {
        model = value;
    }

    public byte GetByte(int index)
    {
        return data[index];
    }

    /// <summary>
    /// Allocates rows*columns zeroed bytes; 128 by 8 gives the 1024 bytes that TryParse uses.
    /// </summary>
    private void Allocate(int rows, int columns)
    {
        data = new byte[rows * columns];
        data.Initialize();
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = 0;
        }
    }

    /// <summary>
    /// Resets the page and fills it from the characters after the first two of the given text.
    /// </summary>
    public bool TryParse(string text)
    {
        bool result = true;
        try
        {
            created = DateTime.Now;
            SetModel(ChartMath.DeviceModel.MODEL_NONE);
            // The first two characters are skipped and each later character becomes one byte. A
            // 1026-character text fills all 1024 bytes, while shorter text leaves data unchanged
            // yet still returns true.
            int length = text.Length - 2;
            if (length >= 1024)
            {
                Allocate(128, 8);
                for (int i = 0; i < length; i++)
                {
                    data[i] = Convert.ToByte(text[i + 2]);
                }
            }
        }
        catch (Exception)
        {
            // A null text or a character above 255 rejected by Convert.ToByte lands here and
            // yields false.
            result = false;
        }
        return result;
    }
}
