/*
 * Keeps an array of Trace sweeps, with the newest at an index held by the base class, and saves
 * them to a binary file with a plain header and a GZip-compressed body. Once the array fills,
 * AddTrace either grows it or shifts everything left, as IsContinuous() decides. SaveToFile writes
 * the header, compresses a leading run of same-shaped traces, then rewrites the header with the
 * real count. LoadFromFile reads the same layout back, checks lengths before allocating, and
 * passes each trace through AddTrace. GetSmoothedValue keeps its own short history of edge
 * offsets, which ClearTraces empties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

/// <summary>
/// GetNumberSpectrum() is used as the index of the newest trace and SetNumberSpectrum sets it;
/// -1 means empty.
/// </summary>
internal sealed class TraceSet : SeriesBase
{
	private Trace[] traces;

	private List<float> recentValues = new List<float>();

	/// <summary>
	/// The record count is capped at 10000 before the array is sized, so even a larger request
	/// starts with at most 10000 slots.
	/// </summary>
	public TraceSet(uint records, bool InTestTaper)
	{
		if (records > 10000)
		{
			records = 10000u;
		}
		SetHasGps(InTestTaper);
		base.bufferSize = records;
		ClearTraces();
	}

	/// <summary>
	/// Replaces the array with bufferSize empty slots, marks the set empty with -1 and clears the
	/// smoothing history. Old traces are dropped, not copied over.
	/// </summary>
	public void ClearTraces()
	{
		traces = new Trace[bufferSize];
		SetNumberSpectrum(-1);
		recentValues.Clear();
	}

	public int GetCapacity()
	{
		return traces.Length;
	}

	/// <summary>
	/// Only indices up to the newest trace return an element. When the set is empty (-1), every
	/// index gives null.
	/// </summary>
	public Trace GetTrace(uint Index)
	{
		if ((long)Index <= GetNumberSpectrum())
		{
			return traces[Index];
		}
		return null;
	}

	/// <summary>
	/// Adding stops once the newest index reaches 10000, which allows at most 10001 traces. In
	/// shifting mode with a capacity of 10000 or less, the index stays at or below 9999, so this
	/// limit is never reached there.
	/// </summary>
	public bool IsFull()
	{
		return GetNumberSpectrum() >= 10000;
	}

	public bool AddTrace(Trace Data)
	{
		try
		{
			if (IsFull())
			{
				return false;
			}
			// When the array is full, IsContinuous() chooses between growing by 10000 slots and shifting
			// left one place. The shift drops the oldest trace so the newest lands in the last
			// slot.
			if (GetNumberSpectrum() >= traces.Length - 1)
			{
				if (IsContinuous())
				{
					Grow(10000);
				}
				else
				{
					// With capacity 3 holding a, b, c: the index is set to 1, the loop gives b, c,
					// c, and the new trace d then fills slot 2, giving b, c, d.
					SetNumberSpectrum(traces.Length - 2);
					traces[0] = null;
					for (int i = 0; i <= GetNumberSpectrum(); i++)
					{
						traces[i] = traces[i + 1];
					}
				}
			}
			SetNumberSpectrum(GetNumberSpectrum() + 1);
			traces[GetNumberSpectrum()] = Data;
		}
		catch
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Array.Resize keeps existing traces in their slots. A negative amount shrinks the array and
	/// pulls the newest index back to the last remaining slot; for example, 5 traces shrunk to
	/// length 3 leave index 2.
	/// </summary>
	public void Grow(int AddToEachSweepRecords)
	{
		bufferSize = (uint)(traces.Length + AddToEachSweepRecords);
		Array.Resize(ref traces, (int)bufferSize);
		if ((long)bufferSize < GetNumberSpectrum() + 1)
		{
			SetNumberSpectrum((int)bufferSize - 1);
		}
	}

	/// <summary>
	/// Returns false without creating a file when the set is empty. The first trace supplies the
	/// shared header fields and the shape that every saved trace must match.
	/// </summary>
	public bool SaveToFile(string nPath, string mSerial, string mTestName, ProfileData profile, string ClientName, string mTestOperator)
	{
		if (GetNumberSpectrum() < 0)
		{
			return false;
		}
		Trace first = traces[0];
		int count = 0;
		FileStream fileStream = null;
		try
		{
			fileStream = new FileStream(nPath, FileMode.Create);
			using BinaryWriter binWriter = new BinaryWriter(fileStream);
			binWriter.Write(SeriesBase.GetVersion());
			binWriter.Write((ushort)2);
			binWriter.Write((double)first.GetReferenceTemperature());
			binWriter.Write(first.GetOffset());
			binWriter.Write(first.GetInterval());
			binWriter.Write(GetCount());
			binWriter.Write(first.GetPointCount());
			binWriter.Write(mTestName);
			binWriter.Write(mSerial);
			binWriter.Write(ClientName);
			binWriter.Write(mTestOperator);
			using MemoryStream memoryStream = new MemoryStream();
			// leaveOpen keeps memoryStream usable after the GZip stream is disposed. That
			// disposal, at the end of this block, completes the compressed data, so the buffer is
			// read only afterwards.
			using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, leaveOpen: true))
			{
				int uncompressedLength = 0;
				using BinaryWriter binaryWriter = new BinaryWriter(gZipStream);
				for (int i = 0; i <= GetNumberSpectrum(); i++)
				{
					// Saving stops at the first trace for which HasSameShape(first) is false, so only a
					// leading run of traces is written.
					if (!traces[i].HasSameShape(first))
					{
						break;
					}
					// Each saved trace is a 4-byte length, the ASCII start-time text and one
					// 8-byte double per point; a 19-character stamp with 100 points comes to 823
					// uncompressed bytes. ASCII gives one byte per character, so stamp.Length
					// equals the number of bytes written.
					string stamp = traces[i].GetStartTime().ToString(StringTable.Lookup(1231842442));
					binaryWriter.Write(stamp.Length);
					byte[] bytes = Encoding.ASCII.GetBytes(stamp);
					binaryWriter.Write(bytes, 0, bytes.Length);
					uncompressedLength += bytes.Length + 4;
					count++;
					for (ushort place = 0; place < first.GetPointCount(); place++)
					{
						binaryWriter.Write((double)traces[i].GetValue(place));
					}
					uncompressedLength += 8 * first.GetPointCount();
				}
			}
			memoryStream.Position = 0L;
			byte[] compressed = new byte[memoryStream.Length];
			memoryStream.Read(compressed, 0, compressed.Length);
			// The body layout that LoadFromFile reads back is the uncompressed length, the
			// compressed length, then the compressed bytes.
			binWriter.Write(uncompressedLength);
			binWriter.Write(compressed.Length);
			binWriter.Write(compressed, 0, compressed.Length);
			// Rewrites the header so the field first written from GetCount() holds the number of sweeps
			// actually saved. The fields before it must serialize to the same length both times.
			fileStream.Seek(0L, SeekOrigin.Begin);
			binWriter.Write(SeriesBase.GetVersion());
			binWriter.Write((ushort)2);
			binWriter.Write((double)first.GetReferenceTemperature());
			binWriter.Write(first.GetOffset());
			binWriter.Write(first.GetInterval());
			binWriter.Write(count);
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
	/// Every out value gets a table default first, so all of them are set on every return path,
	/// including the early false returns. Read and parse exceptions, such as a malformed start time
	/// passed to DateTime.Parse, are not caught here and reach the caller.
	/// </summary>
	public bool LoadFromFile(string oPath, out string omSerial, out string omTestName, out string omClientName, out string omTestOperator)
	{
		omTestName = StringTable.Lookup(1231842546);
		omSerial = StringTable.Lookup(1231842497);
		omClientName = StringTable.Lookup(1231842603);
		omTestOperator = StringTable.Lookup(1231842603);
		FileStream fileStream = null;
		try
		{
			fileStream = new FileStream(oPath, FileMode.Open);
			BinaryReader binaryReader = new BinaryReader(fileStream);
			try
			{
				// The reader now owns the stream, and disposing binaryReader closes it, so the
				// outer finally must not dispose it again.
				fileStream = null;
				string Title = binaryReader.ReadString();
				if (!IsSDKVersion(Title))
				{
					return false;
				}
				// The file type parsed from the title decides the layout. Below 6 there is no
				// format field. Above 8 a double multiplier follows; otherwise the multiplier is
				// 1000. Below 7 the client and operator strings are absent.
				ushort Version = SeriesBase.GetFileType(Title);
				if (Version < 6)
				{
					SetFormatVersion(SeriesBase.FormatVersion.V1);
				}
				else
				{
					SetFormatVersion((SeriesBase.FormatVersion)binaryReader.ReadUInt16());
				}
				double Multiplier = 1000.0;
				if (Version > 8)
				{
					Multiplier = binaryReader.ReadDouble();
				}
				// Skips the value that SaveToFile wrote from GetOffset().
				binaryReader.ReadUInt32();
				ushort Step = binaryReader.ReadUInt16();
				uint Sweeps = 0u;
				Sweeps = binaryReader.ReadUInt32();
				ushort Records = binaryReader.ReadUInt16();
				omTestName = StringTable.Lookup(1231842579) + binaryReader.ReadString();
				omSerial = StringTable.Lookup(1231842579) + binaryReader.ReadString();
				if (Version < 7)
				{
					omClientName = StringTable.Lookup(1231842603);
					omTestOperator = StringTable.Lookup(1231842603);
				}
				else
				{
					omClientName = binaryReader.ReadString();
					omTestOperator = binaryReader.ReadString();
				}
				ClearTraces();
				MemoryStream memoryStream = new MemoryStream();
				try
				{
					BinaryReader dataReader = binaryReader;
					byte[] uncompressed = null;
					int uncompressedLength = binaryReader.ReadInt32();
					int compressedLength = binaryReader.ReadInt32();
					Stream fileData = binaryReader.BaseStream;
					// Rejects negative lengths, and a compressed length larger than what remains
					// in the file, before any buffer is sized from them.
					if (uncompressedLength < 0 || compressedLength < 0 || compressedLength > fileData.Length - fileData.Position)
					{
						return false;
					}
					// Decompression copies through a buffer of at most 81920 bytes. It stops once
					// the declared uncompressed length is reached or the GZip data ends, so a
					// length that overstates the data gives a shorter memoryStream rather than an
					// error.
					uncompressed = new byte[Math.Min(uncompressedLength, 81920)];
					MemoryStream compressedStream = new MemoryStream();
					try
					{
						byte[] buffer = binaryReader.ReadBytes(compressedLength);
						compressedStream.Write(buffer, 0, compressedLength);
						compressedStream.Position = 0L;
						GZipStream gZipStream = new GZipStream(compressedStream, CompressionMode.Decompress);
						try
						{
							int remaining = uncompressedLength;
							int read;
							while (remaining > 0 && (read = gZipStream.Read(uncompressed, 0, Math.Min(remaining, uncompressed.Length))) > 0)
							{
								memoryStream.Write(uncompressed, 0, read);
								remaining -= read;
							}
						}
						finally
						{
							((IDisposable)gZipStream)?.Dispose();
						}
						memoryStream.Position = 0L;
						dataReader = new BinaryReader(memoryStream);
					}
					finally
					{
						((IDisposable)compressedStream)?.Dispose();
					}
					// Every sweep needs at least a 4-byte length plus 8 bytes per record, so 10
					// sweeps of 100 records need 8040 bytes. A smaller decompressed body is
					// rejected before the array is sized.
					if ((long)Sweeps * (4L + 8L * Records) > memoryStream.Length)
					{
						return false;
					}
					// The array is sized exactly to the sweep count. Since the index restarts at
					// -1 after ClearTraces, AddTrace stores each trace back into the same slot it
					// was created in.
					traces = new Trace[Sweeps];
					for (uint sweep = 0u; sweep < Sweeps; sweep++)
					{
						ushort recordCount = Records;
						traces[sweep] = new Trace(Records, Step, Multiplier);
						int count = dataReader.ReadInt32();
						if (count < 0 || count > memoryStream.Length - memoryStream.Position)
						{
							return false;
						}
						string text = string.Empty;
						byte[] bytes = dataReader.ReadBytes(count);
						text = Encoding.ASCII.GetString(bytes);
						// The start time is parsed only when the whole stamp was read and is
						// non-empty. Otherwise the new Trace keeps whatever start time it already
						// had.
						if (text.Length == count && count > 0)
						{
							traces[sweep].SetStartTime(DateTime.Parse(text));
						}
						float dBM = 0f;
						for (ushort place = 0; place < recordCount; place++)
						{
							dBM = (float)dataReader.ReadDouble();
							traces[sweep].SetValue(place, dBM);
						}
						AddTrace(traces[sweep]);
					}
					if (dataReader != binaryReader)
					{
						dataReader.Dispose();
					}
					return true;
				}
				finally
				{
					((IDisposable)memoryStream)?.Dispose();
				}
			}
			finally
			{
				((IDisposable)binaryReader)?.Dispose();
			}
		}
		finally
		{
			if (fileStream != null)
			{
				fileStream.Dispose();
			}
		}
	}

	/// <summary>
	/// The range starts at -60 to 10 and only widens, so it is never narrower than that; readings
	/// from -50 to 5 leave it at -60 and 10. With the flag set, only the newest trace is scanned.
	/// Every trace is read using the first trace's point count.
	/// </summary>
	public void GetValueRange(out double PowerMinVsFreq, out double PowerMaxVsFreq, ProfileData profile, bool AutoScaleCurrentTracesOnly)
	{
		PowerMinVsFreq = -60.0;
		PowerMaxVsFreq = 10.0;
		if (GetNumberSpectrum() < 0)
		{
			return;
		}
		for (uint i = Convert.ToUInt32(AutoScaleCurrentTracesOnly ? GetNumberSpectrum() : 0); i <= GetNumberSpectrum(); i++)
		{
			for (ushort place = 0; place < traces[0].GetPointCount(); place++)
			{
				double value = traces[(int)i].GetValue(place);
				if (PowerMinVsFreq > value)
				{
					PowerMinVsFreq = value;
				}
				if (PowerMaxVsFreq < value)
				{
					PowerMaxVsFreq = value;
				}
			}
		}
	}

	/// <summary>
	/// The history keeps the last five edge offsets. When the previous entry is 50 or more, the
	/// result is the mean from the first entry of at least 50 through the newest; a history of 10,
	/// 60, 20 gives (60 + 20) / 2 = 40. The history stores raw offsets, not these means. Any
	/// failure, such as no trace at GetCount() - 1, gives 0.
	/// </summary>
	public float GetSmoothedValue(bool IsMimo)
	{
		float value = 0f;
		try
		{
			value = GetTrace(GetCount() - 1u).FindEdgeOffset(IsMimo);
			if (recentValues.Count >= 5)
			{
				recentValues.RemoveAt(0);
			}
			recentValues.Add(value);
			int count = recentValues.Count;
			if (count > 1 && recentValues.ElementAt(count - 2) >= 50f)
			{
				int firstIndex = recentValues.FindIndex((float a) => a >= 50f);
				value = 0f;
				for (int i = firstIndex; i < count; i++)
				{
					value += recentValues.ElementAt(i);
				}
				value /= (float)(count - firstIndex);
			}
		}
		catch
		{
			value = 0f;
		}
		return value;
	}
}
