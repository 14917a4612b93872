/*
 * Derives an encryption key, a MAC key and a two-byte password check value from a password and
 * salt with PBKDF2 (Rfc2898DeriveBytes, 1000 iterations), each key being KeyBits/8 bytes. Generate
 * creates a fresh random salt of half the key length, while ReadFrom reads a salt and a stored
 * check value from a stream and, when a password is given, throws BadPasswordException if the
 * derived value differs. Derivation runs lazily on the first getter call and is redone after
 * SetPassword.
 */
using System.Security.Cryptography;
using System.Text;
using System.IO;

internal sealed class PasswordKey
{
    internal byte[] Salt;
    internal byte[] StoredChecksumBytes;
    internal byte[] Checksum;
    internal int KeyBits;

    private byte[] macKey;
    private byte[] header;
    private byte[] encryptionKey;

    public byte[] ExpectedHeader;

    private short storedChecksum;
    private short computedChecksum;

    private int iterations = 1000;
    private bool derived = false;
    private string password;

    private PasswordKey(string password, int keyBits)
    {
        this.password = password;
        KeyBits = keyBits;
    }

    public static PasswordKey Generate(string password, int keyBits)
    {
        PasswordKey key = new PasswordKey(password, keyBits);

        // For 256 key bits: key length 32 bytes, salt 16 bytes.
        int saltLength = key.GetKeyLength() / 2;
        key.Salt = new byte[saltLength];

        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(key.Salt);
        }

        return key;
    }

    public static PasswordKey ReadFrom(string password, int keyBits, Stream stream)
    {
        PasswordKey key = new PasswordKey(password, keyBits);
        int saltLength = key.GetKeyLength() / 2;
        key.Salt = new byte[saltLength];
        key.StoredChecksumBytes = new byte[2];

        stream.Read(key.Salt, 0, key.Salt.Length);
        stream.Read(key.StoredChecksumBytes, 0, key.StoredChecksumBytes.Length);

        // The check value is stored low byte first: bytes 0x34, 0x12 give 0x1234.
        key.storedChecksum = (short)((int)key.StoredChecksumBytes[0] + (int)key.StoredChecksumBytes[1] * 256);

        if (password != null)
        {
            // Both values go through the same arithmetic and short cast, so they compare equal
            // exactly when the two byte pairs match.
            key.computedChecksum = (short)((int)key.GetChecksum()[0] + (int)key.GetChecksum()[1] * 256);
            if (key.computedChecksum != key.storedChecksum)
                throw new BadPasswordException(StringTable.Lookup(1231824539));

        }
        return key;
    }

    public byte[] GetChecksum()
    {
        if (!derived) DeriveKeys();
        return Checksum;
    }

    public byte[] GetSalt()
    {
        return Salt;
    }
    private int GetKeyLength()
    {
        return KeyBits / 8;
    }
    public int GetHeaderLength()
    {
        // For 256 key bits this gives 16 + 10 + 2 = 28 bytes.
        return GetKeyLength() / 2 + 10 + 2;
    }

    /// <summary>
    /// Resetting derived makes the next getter derive again from the new password; a null password
    /// skips the check, and a key made by Generate compares against a stored value of zero.
    /// </summary>
    public void SetPassword(string value)
    {
        password = value;
        derived = false;

        if (password != null)
        {
            computedChecksum = (short)(GetChecksum()[0] + GetChecksum()[1] * 256);
            if (computedChecksum != storedChecksum)
                throw new BadPasswordException();

        }
    }

    private string GetPassword() { return password; }

    /// <summary>
    /// One PBKDF2 stream yields the outputs in order, encryption key then MAC key then two check
    /// bytes, so changing any order or length changes all three.
    /// </summary>
    private void DeriveKeys()
    {
        Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(password, GetSalt(), iterations);
        encryptionKey = rfc.GetBytes(GetKeyLength());
        macKey = rfc.GetBytes(GetKeyLength());
        Checksum = rfc.GetBytes(2);

        derived = true;
    }

    public byte[] GetEncryptionKey()
    {
        if (!derived) DeriveKeys();
        return encryptionKey;
    }

    public byte[] GetMacKey()
    {
        if (!derived) DeriveKeys();
        return macKey;
    }

    /// <summary>
    /// ExpectedHeader must be set before this call; the 10 bytes read must equal it in length and
    /// in every byte, otherwise BadStateException is thrown.
    /// </summary>
    public void VerifyHeader(Stream stream)
    {
        bool mismatch = false;

        header = new byte[0xA];
        stream.Read(header, 0, header.Length);

        if (header.Length != ExpectedHeader.Length) mismatch = true;
        if (!mismatch)
            for (int k = 0; k < header.Length; k++)
            {
                if (header[k] != ExpectedHeader[k]) mismatch = true;
            }

        if (mismatch)
            throw new BadStateException(StringTable.Lookup(1231824630));
    }
}
