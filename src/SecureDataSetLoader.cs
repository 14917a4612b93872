/*
 * Reads a file, decrypts it with ChaCha20 under a key taken from the given string, gunzips the
 * result and deserializes a DataSet with BinaryFormatter, limiting the types it may create through
 * a binder. GetDataSet returns null until a call to Load succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using System.IO.Compression;

internal sealed class SecureDataSetLoader
{
	public SecureDataSetLoader(string path, string PrivateKey)
	{
		m_PrivateKey = PrivateKey;
		m_Path = path;
	}
	public DataSet GetDataSet()
	{
		return m_ds;
	}
	/// <summary>
	/// Every exception, as well as an empty file, turns into false, and a failed load leaves m_ds
	/// as it was.
	/// </summary>
	public bool Load()
	{
		bool bOK = true;
		try
		{
			byte[] encrypted = File.ReadAllBytes(m_Path);
			if (encrypted is null || encrypted.Length == 0)
			{
				bOK = false;
			}
			else
			{

				var decrypted = Decrypt(encrypted);

				using (var dataStream = new MemoryStream(Decompress(decrypted)))
				{
					BinaryFormatter _bfio = new BinaryFormatter();
					_bfio.Binder = new DataSetBinder();
					m_ds = (DataSet)(_bfio.Deserialize(dataStream));
				}
			}
		}
		catch
		{
			bOK = false;
		}
		return bOK;
	}
	/// <summary>
	/// The first 8 bytes are the IV and the rest is the ciphertext, so a file shorter than 8 bytes
	/// throws here. The key is the string's UTF-8 bytes, cut to 32 or padded with zeros. ChaCha is
	/// a stream cipher, so the output has the input's length.
	/// </summary>
	private byte[] Decrypt(byte[] inputArray)
	{

		byte[] _salt = new byte[8];
		Array.Copy(inputArray, 0, _salt, 0, _salt.Length);

		byte[] inpData = new Byte[inputArray.Length - _salt.Length];
		Array.Copy(inputArray, _salt.Length, inpData, 0, inpData.Length);

		byte[] key = new byte[32];
		byte[] inBytes = Encoding.UTF8.GetBytes(m_PrivateKey);
		Array.Copy(inBytes, key, Math.Min(inBytes.Length, 32));
		ChaChaEngine xch = new ChaChaEngine(20);
		byte[] initialVector = _salt;
		ICipherParameters cipherParameters = new ParametersWithIV(new KeyParameter(key), initialVector);
		xch.Init(false, cipherParameters);
		byte[] outBytes = new byte[inpData.Length];
		xch.ProcessBytes(inpData, 0, inpData.Length, outBytes, 0);
		return outBytes;
	}
	private byte[] Decompress(byte[] inputArray)
	{
		using (var input = new MemoryStream(inputArray))
		{
			using (var Decompressor = new GZipStream(input, CompressionMode.Decompress))
			{
				using (var output = new MemoryStream())
				{
					Decompressor.CopyTo(output);
					return output.ToArray();
				}
			}
		}
	}
	/// <summary>
	/// Resolves each type name and unwraps array element types. It allows primitives, the listed
	/// core types, anything from the assembly that defines DataSet, and the core library's
	/// UnitySerializationHolder. Any other or unresolvable name throws SerializationException,
	/// which Load reports as false.
	/// </summary>
	private sealed class DataSetBinder : SerializationBinder
	{
		private static readonly Type[] s_CoreTypes =
		{
			typeof(object), typeof(string), typeof(decimal), typeof(DateTime), typeof(TimeSpan),
			typeof(DateTimeOffset), typeof(Guid), typeof(DBNull), typeof(Version),
			typeof(System.Collections.ArrayList), typeof(System.Collections.Hashtable), typeof(System.Collections.BitArray)
		};
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type t = Type.GetType(typeName + ", " + assemblyName, false);
			Type e = t;
			while (e != null && e.HasElementType)
				e = e.GetElementType();
			if (e != null && (e.IsPrimitive || Array.IndexOf(s_CoreTypes, e) >= 0
				|| e.Assembly == typeof(DataSet).Assembly
				|| (e.FullName == "System.UnitySerializationHolder" && e.Assembly == typeof(object).Assembly)))
				return t;
			throw new SerializationException("Type not permitted in data file: " + typeName);
		}
	}
	private DataSet m_ds;
	private string m_PrivateKey;
	private string m_Path;
}
