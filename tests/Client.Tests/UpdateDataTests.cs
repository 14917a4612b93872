using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;

public class UpdateDataTests
{
	// Makes an update data file the way SecureDataSetLoader.Load reads it: 8-byte IV, then the
	// gzip of the serialized DataSet encrypted with ChaCha20 under the key's UTF-8 bytes.
	private static byte[] MakeFile(DataSet data, string key)
	{
		MemoryStream packed = new MemoryStream();
		// The gzip stream must be disposed before ToArray so its final block is written; leaveOpen
		// keeps packed usable.
		using (GZipStream zip = new GZipStream(packed, CompressionMode.Compress, true))
		{
			new BinaryFormatter().Serialize(zip, data);
		}
		byte[] plain = packed.ToArray();
		// Key is always 32 bytes: the UTF-8 bytes cut at 32 or padded with zeros when shorter.
		byte[] keyBytes = new byte[32];
		byte[] utf8 = Encoding.UTF8.GetBytes(key);
		Array.Copy(utf8, keyBytes, Math.Min(utf8.Length, 32));
		byte[] iv = { 1, 2, 3, 4, 5, 6, 7, 8 };
		ChaChaEngine engine = new ChaChaEngine(20);
		engine.Init(true, new ParametersWithIV(new KeyParameter(keyBytes), iv));
		// Layout is the 8-byte IV, then ciphertext as long as the gzip data, e.g. 500 bytes give a
		// 508-byte file.
		byte[] file = new byte[8 + plain.Length];
		Array.Copy(iv, file, 8);
		engine.ProcessBytes(plain, 0, plain.Length, file, 8);
		return file;
	}

	[Fact]
	public void LoadsAnEncryptedDataSetAndFailsCleanlyOnBadFiles()
	{
		DataSet data = new DataSet("update");
		DataTable table = data.Tables.Add("info");
		table.Columns.Add("short");
		table.Rows.Add("new version");
		string file = Path.GetTempFileName();
		// A key with characters of more than one UTF-8 byte.
		string key = "clé-ünïcødé-κλειδί";
		File.WriteAllBytes(file, MakeFile(data, key));
		SecureDataSetLoader loader = new SecureDataSetLoader(file, key);
		Assert.True(loader.Load());
		Assert.Equal("new version", loader.GetDataSet().Tables["info"].Rows[0]["short"]);

		// A wrong key, a too-short file and a missing file must each return false instead of
		// throwing.
		Assert.False(new SecureDataSetLoader(file, "another key").Load());
		File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
		Assert.False(new SecureDataSetLoader(file, key).Load());
		File.Delete(file);
		Assert.False(new SecureDataSetLoader(file, key).Load());
	}

	[Fact]
	public void LogBufferRecordsSentAndReceivedCommands()
	{
		// Empties what earlier tests left in the shared static buffer.
		LogBuffer.TakeBuffer();
		LogBuffer.LogSent(AppCommand.UPDATE_SW, "a");
		LogBuffer.LogReceived(AppCommand.LOAD_PRESET_TO_DEVICE, "b");
		LogBuffer.LogLine("done");
		string text = LogBuffer.TakeBuffer();
		Assert.Equal(StringTable.Lookup(1231834444) + "UPDATE_SW" + StringTable.Lookup(1231825129) + "a" + Environment.NewLine
			+ StringTable.Lookup(1231834544) + "LOAD_PRESET_TO_DEVICE" + StringTable.Lookup(1231825129) + "b" + Environment.NewLine
			+ StringTable.Lookup(1231834456) + "done" + Environment.NewLine, text);
		Assert.Equal("done", LogBuffer.GetLastMessage());
		// TakeBuffer clears the buffer, so a second take is empty.
		Assert.Equal(string.Empty, LogBuffer.TakeBuffer());
		Assert.True(LogBuffer.IsPresetCommand("LOAD_PRESET_FROM_DEVICE x"));
		Assert.False(LogBuffer.IsPresetCommand("UPDATE_SW"));
	}
}
