/*
 * Decides whether the application may run by checking numbered records fetched through se.hgc
 * after se.hgb has been given a path. The records are compared against a feature flag, the machine
 * name, an expected text and two hashes. Each failed step appends a line to the shared se.hfx
 * text, which ResetLog clears. The class also keeps a random per-user identifier in the registry
 * and copies files into a backup folder under se.hfz. Several other members only forward their
 * arguments, in an object array, to the handler returned by ResourceLoader.GetInstance, together
 * with a freshly opened resource stream.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

internal sealed partial class LicenseChecker : se
{
    private static readonly eu<byte> firstKeyPart = new eu<byte>("?!UfE?!UfE");
    private static readonly eu<byte> secondKeyPart = new eu<byte>(";I*X:?!UfE");
    private static readonly eu<byte> thirdKeyPart = new eu<byte>("7pTJ/?!UfE");
    private static readonly eu<byte> fourthKeyPart = new eu<byte>("G[4Z`?!UfE");
    private static SerialStore serialStore = new SerialStore("<aB'>?!UfE");

    public static string HostValue
    {
        get
        {
            // Both the getter and the setter go through the same handler object. The setter wraps
            // the value in a one-element args array.
            return (string)ResourceLoader.GetInstance().buk(ResourceLoader.OpenResourceStream(), "", null);
        }
        set
        {
            object[] args = new object[1];
            args[0] = value;
            ResourceLoader.GetInstance().bvt(ResourceLoader.OpenResourceStream(), "", args);
        }
    }

    internal static bool IsInstalledValid()
    {
        // Passes if either the first looked-up path or a second file name under the AppUtils.ixp
        // folder checks out. Both calls require the PresetManager flag and a machine-name match,
        // and skip the text and hash checks.
        return VerifyIntegrity(StringTable.Lookup(1231850155), se.sf.PresetManager, true, string.Empty, null, null)
            || VerifyIntegrity(Path.Combine(AppUtils.ixp(), StringTable.Lookup(1231850122)), se.sf.PresetManager, true, string.Empty, null, null);
    }

    public static void StoreText(string text)
    {
        object[] args = new object[1];
        args[0] = text;
        ResourceLoader.GetInstance().bvt(ResourceLoader.OpenResourceStream(), "", args);
    }

    /// <summary>
    /// Returns the stored identifier, or on first use creates one and stores it under a child key
    /// opened for writing below HKEY_CURRENT_USER. The child key is created if missing. Any
    /// exception, including the null reference raised when the parent key does not exist, is logged
    /// to se.hfx and yields an empty string.
    /// </summary>
    public static string GetOrCreateMachineId()
    {
        string machineId = string.Empty;
        try
        {
            RegistryKey parentKey = Registry.CurrentUser.OpenSubKey(StringTable.Lookup(1231852687), true);
            RegistryKey appKey = parentKey.OpenSubKey(StringTable.Lookup(1231852798), true);
            if (appKey == null)
            {
                appKey = parentKey.CreateSubKey(StringTable.Lookup(1231852798));
            }
            object storedValue = appKey.GetValue(StringTable.Lookup(1231848545));
            if (storedValue == null)
            {
                byte[] randomBytes = new byte[4];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(randomBytes);
                }
                // Masking with int.MaxValue clears the sign bit, so the id is never negative. For
                // example, bytes reading as -5 (0xFFFFFFFB) become 2147483643.
                int randomValue = BitConverter.ToInt32(randomBytes, 0) & int.MaxValue;
                machineId = randomValue.ToString(StringTable.Lookup(1231855290));
                se.hfx = se.hfx + StringTable.Lookup(1231848532) + machineId + Environment.NewLine;
                appKey.SetValue(StringTable.Lookup(1231848545), machineId);
            }
            else
            {
                // Later runs reuse the stored string unchanged, so the id stays stable for this
                // user.
                machineId = (string)storedValue;
                se.hfx = se.hfx + StringTable.Lookup(1231848525) + machineId + Environment.NewLine;
            }
            appKey.Close();
            parentKey.Close();
        }
        catch (Exception ex)
        {
            se.hfx = se.hfx + ex.ToString() + Environment.NewLine;
            machineId = string.Empty;
        }
        return machineId;
    }

    public static string BuildIdentifier()
    {
        // If the registry read fails, IdProvider.dkw receives an empty string and the identifier
        // is still built.
        return IdProvider.dkt() + StringTable.Lookup(1231842603) + IdProvider.dkw(GetOrCreateMachineId());
    }

    public static string GetHashedId()
    {
        return IdProvider.dkw(GetOrCreateMachineId());
    }

    public static void ResetLog()
    {
        // After this, se.hfx holds only the messages appended by later calls.
        se.hfw = null;
        se.hfy = string.Empty;
        se.hfx = string.Empty;
    }

    /// <summary>
    /// Runs its checks in a fixed order, each only while every earlier one has passed. First se.hgb
    /// gets the path. Record 820 must contain the feature bit. When checkMachine is set, record
    /// 1220 must equal the machine name. When expectedText is non-empty, record 933 must equal it.
    /// When firstHash or secondHash is given, records 2230 and 2120 must match it through
    /// PayloadCipher.nhe. An exception at any step is logged together with the path and returns
    /// false.
    /// </summary>
    public static bool VerifyIntegrity(string path, se.sf feature, bool checkMachine, string expectedText, byte[] firstHash, byte[] secondHash)
    {
        bool valid = true;
        try
        {
            valid = se.hgb(path, true, true);
            byte[] record = null;
            if (valid)
            {
                valid = se.hgc(820, out record, true);
            }
            if (valid)
            {
                // The feature value acts as a bit mask on the first byte of the record. For
                // example, a flag value of 4 against a byte of 0x05 leaves 4, so the check passes.
                valid = (record[0] & (byte)feature) != 0;
                if (!valid)
                {
                    se.hfx = se.hfx + StringTable.Lookup(1231848614) + Environment.NewLine;
                }
            }
            // Both operands are plain bools, so & behaves like && here.
            if (valid & checkMachine)
            {
                valid = se.hgc(1220, out record, true);
                if (valid)
                {
                    // The record is decoded as ASCII and compared with ordinal, case-sensitive
                    // equality, so a difference only in letter case fails.
                    valid = Encoding.ASCII.GetString(record) == Environment.MachineName;
                }
                if (!valid)
                {
                    se.hfx = se.hfx + StringTable.Lookup(1231848595) + Environment.NewLine;
                }
            }
            if (valid && !string.IsNullOrEmpty(expectedText))
            {
                valid = se.hgc(933, out record, true);
                if (valid)
                {
                    valid = Encoding.ASCII.GetString(record) == expectedText;
                }
                if (!valid)
                {
                    se.hfx = se.hfx + StringTable.Lookup(1231848584) + Environment.NewLine;
                }
            }
            if (valid && firstHash != null)
            {
                valid = se.hgc(2230, out record, true);
                if (valid)
                {
                    valid = PayloadCipher.nhe(firstHash, record);
                }
                if (!valid)
                {
                    se.hfx = se.hfx + StringTable.Lookup(1231848679) + Environment.NewLine;
                }
            }
            if (valid && secondHash != null)
            {
                valid = se.hgc(2120, out record, true);
                if (valid)
                {
                    valid = PayloadCipher.nhe(secondHash, record);
                }
                if (!valid)
                {
                    se.hfx = se.hfx + StringTable.Lookup(1231848656) + Environment.NewLine;
                }
            }
        }
        catch (Exception ex)
        {
            se.hfx = se.hfx + StringTable.Lookup(1231848653) + path + StringTable.Lookup(1231858564) + ex.ToString() + Environment.NewLine;
            valid = false;
        }
        return valid;
    }

    private static bool IsRecordMarkerValid()
    {
        bool valid = true;
        try
        {
            byte[] record = null;
            valid = se.hgc(3366, out record, true);
            if (valid)
            {
                // A read failure and a wrong marker byte share the same log message below.
                valid = record[0] == 125;
            }
            if (!valid)
            {
                se.hfx = se.hfx + StringTable.Lookup(1231848737) + Environment.NewLine;
            }
        }
        catch (Exception ex)
        {
            se.hfx = se.hfx + ex.ToString() + Environment.NewLine;
            valid = false;
        }
        return valid;
    }

    private static bool ReadSlot(ushort slot, out byte[] data)
    {
        bool valid = true;
        data = null;
        try
        {
            // Slots count up from record 3356, so slot 3 reads record 3359. The ushort cast wraps:
            // slot 62180 would give record 0.
            valid = se.hgc((ushort)(3356 + slot), out data, true);
        }
        catch (Exception ex)
        {
            se.hfx = se.hfx + ex.ToString() + Environment.NewLine;
            valid = false;
        }
        return valid;
    }

    public static bool BackupFile(string sourcePath, string targetName)
    {
        bool copied = false;
        try
        {
            // Returns false without copying unless se.hfz names an existing folder and the source
            // file exists.
            if (!string.IsNullOrEmpty(se.hfz) && Directory.Exists(se.hfz) && File.Exists(sourcePath))
            {
                string backupFolder = Path.Combine(se.hfz, StringTable.Lookup(1231848710));
                if (!Directory.Exists(backupFolder))
                {
                    // The backup subfolder is created on demand.
                    Directory.CreateDirectory(backupFolder);
                }
                string targetPath = string.Empty;
                if (string.IsNullOrEmpty(targetName))
                {
                    targetPath = Path.Combine(backupFolder, Path.GetFileName(sourcePath));
                }
                else
                {
                    // Only the file-name part of targetName is kept, so a name like a\b.dat is
                    // copied as b.dat.
                    targetPath = Path.Combine(backupFolder, Path.GetFileName(targetName));
                }
                // An existing file of the same name is overwritten. Success is then confirmed by
                // checking that the target exists.
                File.Copy(sourcePath, targetPath, true);
                copied = File.Exists(targetPath);
            }
        }
        catch (Exception ex)
        {
            se.hfx = se.hfx + ex.ToString() + Environment.NewLine;
            copied = false;
        }
        return copied;
    }

    public static string HostLabel
    {
        get
        {
            return (string)ResourceLoader.GetInstance().buk(ResourceLoader.OpenResourceStream(), "", null);
        }
    }

    public static bool SaveRecord(string name, byte[] firstBlock, byte[] secondBlock)
    {
        object[] args = new object[3];
        args[0] = name;
        args[1] = firstBlock;
        args[2] = secondBlock;
        return (bool)ResourceLoader.GetInstance().buk(ResourceLoader.OpenResourceStream(), "", args);
    }

    public static bool CheckStatus()
    {
        return (bool)ResourceLoader.GetInstance().buk(ResourceLoader.OpenResourceStream(), "", null);
    }

    public static bool QueryRecord(ajg kind, string name, out byte[] data)
    {
        data = null;
        object[] args = new object[3];
        args[0] = kind;
        args[1] = name;
        args[2] = data;
        HandlerRegistry registry = ResourceLoader.GetInstance();
        Stream stream = ResourceLoader.OpenResourceStream();
        try
        {
            // Unlike the other forwarders, this passes a fixed name string rather than an empty
            // one.
            return (bool)registry.buk(stream, "WHEB.E,fp*", args);
        }
        finally
        {
            // The result is read back from args[2] in the finally block. Whatever the handler
            // stored there reaches data even if the call throws; otherwise data stays null.
            data = (byte[])args[2];
        }
    }

    public static bool CanRun()
    {
        return (bool)ResourceLoader.GetInstance().buk(ResourceLoader.OpenResourceStream(), "", null);
    }

    private static bool CheckActivation()
    {
        return (bool)ResourceLoader.GetInstance().buk(ResourceLoader.OpenResourceStream(), "", null);
    }

    public static string GetDataFileName()
    {
        return StringTable.Lookup(1231848948);
    }

    public static string GetDataFilePath()
    {
        // The data file sits in the folder returned by AppUtils.ixp.
        return Path.Combine(AppUtils.ixp(), GetDataFileName());
    }

    public static string GetLogFileName()
    {
        return StringTable.Lookup(1231848929);
    }

    public static string GetBackupFileName()
    {
        return StringTable.Lookup(1231848898);
    }

    public static bool HasMarkerFile()
    {
        // se.hgb is called with false as its second argument, where VerifyIntegrity passes true.
        return se.hgb(StringTable.Lookup(1231849016), false, true);
    }

    public static string ToHexString(byte[] data)
    {
        // Capacity is two characters per byte. A null array throws at data.Length.
        StringBuilder builder = new StringBuilder(data.Length * 2);
        foreach (byte value in data)
        {
            builder.AppendFormat(StringTable.Lookup(1231848989), value);
        }
        return builder.ToString();
    }

    public static string ProcessText(string text)
    {
        object[] args = new object[1];
        args[0] = text;
        return (string)ResourceLoader.GetInstance().buk(ResourceLoader.OpenResourceStream(), "", args);
    }
}
