/*
 * Keeps signal frames in an array that either grows or scrolls, and saves or loads them as a
 * binary file whose frame data is GZip-compressed. The base class holds the index of the last
 * filled slot, which is -1 when the buffer is empty. Frames enter the array only through AddFrame,
 * including on load, where LoadFromFile first sizes the array to the stored count and then feeds
 * each decoded frame through it. GetValueRange reads the filled frames. GetSmoothedValue reads the
 * newest frame and keeps a five-value history that Reset clears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

internal sealed class FrameBuffer : SeriesBase
{
	private SignalSample[] m_Spuren;
	private System.Collections.Generic.List<float> m_LetzteWerte = new System.Collections.Generic.List<float>();

	/// <summary>
	/// The capacity is capped at 10000 slots, the flag goes straight to SetHasGps, and Reset then
	/// allocates the array at the capped size.
	/// </summary>
	public FrameBuffer(uint uiMaxAnzSpuren, bool _nur_Eine_Spur_)
	{
		if (uiMaxAnzSpuren > 10000)
			uiMaxAnzSpuren = 10000;
		SetHasGps(_nur_Eine_Spur_);
		bufferSize = uiMaxAnzSpuren;
		Reset();
	}
	public void Reset()
	{
		m_Spuren = new SignalSample[bufferSize];
		SetNumberSpectrum(-1);
		m_LetzteWerte.Clear();
	}
	/// <summary>
	/// Returns the number of allocated slots, not the number of frames added, and slots that were
	/// never filled hold null.
	/// </summary>
	public int GetFrameCount()
	{
		return m_Spuren.Length;
	}
	/// <summary>
	/// Any index up to the last filled index returns that frame; a higher index, or any index while
	/// the buffer is empty (last index -1), returns null.
	/// </summary>
	public SignalSample GetFrame(uint iSpur)
	{
		if (iSpur <= GetNumberSpectrum())
			return m_Spuren[iSpur];
		else
			return null;
	}
	/// <summary>
	/// Full means the last filled index has reached 10000, which is 10001 frames, whatever the
	/// array length is.
	/// </summary>
	public bool IsFull()
	{
		return GetNumberSpectrum() >= 10000;
	}
	/// <summary>
	/// Appends after the last filled index and returns false when full or when any step throws.
	/// When no slot is free, a continuous buffer grows by 10000 slots; otherwise every frame moves
	/// down one slot and the oldest is dropped.
	/// </summary>
	public bool AddFrame(SignalSample _value)
	{
		try
		{
			if (IsFull() == true)
				return false;
			if (GetNumberSpectrum() >= (m_Spuren.Length - 1))
			{
				if (IsContinuous())
					Grow(10000);
				else
				{
					// Example with a 3-slot array holding A,B,C (last index 2): the index becomes
					// 1, the loop copies B into slot 0 and C into slot 1, and the new frame D then
					// lands in slot 2, giving B,C,D.
					SetNumberSpectrum(m_Spuren.Length - 2);
					// Löschen der ersten Spur
					m_Spuren[0] = null;
					for (int i = 0; i <= GetNumberSpectrum(); i++)
					{
						// Spuren nachrücken
						m_Spuren[i] = m_Spuren[i + 1];
					}
				}
			}
			var iLetzterIndex = GetNumberSpectrum();
			SetNumberSpectrum(iLetzterIndex + 1);
			m_Spuren[GetNumberSpectrum()] = _value;
		}
		catch
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Adds iNewSize slots to the current length. A negative value shrinks the array, and the last
	/// filled index is then pulled back inside it: 5 slots with last index 4 and Grow(-3) leave 2
	/// slots and last index 1.
	/// </summary>
	public void Grow(int iNewSize)
	{
		// aktuelle Anzahl für das Array setzen
		bufferSize = (uint)(m_Spuren.Length + iNewSize);
		// Array erweitern
		Array.Resize(ref m_Spuren, (int)bufferSize);
		// den Max-Wert prüfen
		if (bufferSize < (GetNumberSpectrum() + 1))
			SetNumberSpectrum((int)bufferSize - 1);
	}
	/// <summary>
	/// Returns false without creating a file when no frame is stored. The first frame supplies
	/// temperature, offset, interval and point count, and writing stops at the first frame whose
	/// shape differs from it.
	/// </summary>
	public bool SaveToFile(string iPath, string ProfilName, string Name, ProfileData TrennungsStrich, string Datei, string Model)
	{
		bool bOK = false;
		if (GetNumberSpectrum() < 0)
			return bOK;
		var header = m_Spuren[0];
		int iTransferBytes = 0;
		int iAnzSpuren = 0;
		FileStream _fsFilePFSX = null;
		// Datei anlegen
		try {
			_fsFilePFSX = new FileStream(iPath, FileMode.Create);
			using (BinaryWriter Stream = new BinaryWriter(_fsFilePFSX))
			{
				// This prefix, up to the frame count, is written again at the end of the method,
				// so these fields must keep the same byte sizes as that second pass.
				Stream.Write(SeriesBase.GetVersion());
				// Version des PFSX Formats
				Stream.Write((UInt16)3);
				// Header Info ab V3
				Stream.Write((double)header.GetReferenceTemperature());
				Stream.Write(header.GetOffset());
				Stream.Write(header.GetInterval());
				// Anzahl der Schichten
				Stream.Write(GetCount());
				Stream.Write(header.GetPointCount());
				Stream.Write((string)Name);
				Stream.Write((string)ProfilName);
				Stream.Write((string)Datei);
				Stream.Write((string)Model);
				// MemoryStream Object 
				MemoryStream _msMemory = new MemoryStream();
				// GZip compression 
				using (GZipStream _compressor = new GZipStream(_msMemory, CompressionMode.Compress, true))
				{
					iTransferBytes = 0;
					// Disposing this writer also closes the GZip stream, which flushes the
					// compressed tail into the memory stream. The memory stream stays open because
					// the compressor was created with leaveOpen true, which is why it can be read
					// after this block.
					using (BinaryWriter BWCompressed = new BinaryWriter(_compressor))
					{
						for (int i = 0; i <= GetNumberSpectrum(); i++)
						{
							// nur relevanten Daten schreiben
							if (m_Spuren[i].HasSameShape(header) == false)
								break;
							// Each record is the timestamp text's length as an int, its ASCII
							// bytes, and then one double per point. With a 19-character timestamp
							// and 100 points, iTransferBytes grows by 23 + 800 = 823.
							string sZeitstempel = m_Spuren[i].GetStartTime().ToString(StringTable.Lookup(1231842442));
							// Zeitstempel Länge als INT
							BWCompressed.Write(sZeitstempel.Length);
							// Zeitstempel
							byte[] arr57 = Encoding.ASCII.GetBytes(sZeitstempel);
							BWCompressed.Write(arr57, 0, arr57.Length);
							// Anzahl der Bytes auswählen
							iTransferBytes += (arr57.Length + 4);
							// Anzahl der transferierten Spuren
							++iAnzSpuren;
							// Y-Werte
							for (UInt16 j = 0; j < header.GetPointCount(); j++)
							{
								// Wert x lesen
								BWCompressed.Write((double)m_Spuren[i].GetCorrectedValue(j, TrennungsStrich, TrennungsStrich != null));
							}
							// Anzahl der Bytes auswählen
							iTransferBytes += (8 * header.GetPointCount());
						}
					}
					_msMemory.Position = 0;
					byte[] arrZipped = new byte[_msMemory.Length];
					_msMemory.Read(arrZipped, 0, arrZipped.Length);
					// Anzahl der transferierten Bytes schreiben
					Stream.Write(iTransferBytes);
					// Größe des ZIP speichern
					Stream.Write((int)arrZipped.Length);
					// Inhalt des GZip-Speichers in File schreiben
					Stream.Write(arrZipped, 0, arrZipped.Length);
				}
				// Version des Encodings schreiben
				_fsFilePFSX.Seek(0, SeekOrigin.Begin);
				// Seeks back and rewrites the prefix so that the count field holds the number of
				// frames actually written, instead of the GetCount value stored first.
				Stream.Write(SeriesBase.GetVersion());
				// Version des PFSX Formats
				Stream.Write((UInt16)3);
				// Header Info ab V3
				Stream.Write((double)header.GetReferenceTemperature());
				Stream.Write(header.GetOffset());
				Stream.Write(header.GetInterval());
				// Anzahl der Schichten
				Stream.Write((int)iAnzSpuren);
				bOK = true;
			}
		}
		finally {
			if (_fsFilePFSX != null)
			{
				_fsFilePFSX.Dispose();
			}
		}
		return bOK;
	}
	/// <summary>
	/// The out strings get table defaults first, so they are set even when the method returns
	/// false. Read errors throw instead of returning false.
	/// </summary>
	public bool LoadFromFile(string iPath, out string ProfilName, out string Name, out string Datei, out string Model)
	{
		Name = StringTable.Lookup(1231842546);
		ProfilName = StringTable.Lookup(1231842497);
		Datei = StringTable.Lookup(1231842603);
		Model = StringTable.Lookup(1231842603);
		FileStream _fsFile = null;
		try
		{
			_fsFile = new FileStream(iPath, System.IO.FileMode.Open);
			using (BinaryReader Stream = new BinaryReader(_fsFile))
			{
				// Clearing the local gives ownership of the file to the reader, whose disposal
				// closes it; from here on the finally block does nothing.
				_fsFile = null;
				string st = Stream.ReadString();
				if (IsSDKVersion(st) == false)
					return false;	// Ungültiges Format
				// Format versions below 6 have no stored format field and count as V1. Only
				// versions above 8 store a zoom double; older ones use 1000.
				UInt16 PFSXVersion = SeriesBase.GetFileType(st);
				if (PFSXVersion < 6)
					SetFormatVersion(SeriesBase.FormatVersion.V1);
				else
					SetFormatVersion((SeriesBase.FormatVersion)Stream.ReadUInt16());
				double _zoom = 1000;
				if (PFSXVersion > 8)
					_zoom = Stream.ReadDouble();	// ab V9 zoom als Double
				Stream.ReadUInt32();
				UInt16 _modiUndoMask = Stream.ReadUInt16();
				uint _anzSchichtenDaten = 0;
				_anzSchichtenDaten = Stream.ReadUInt32();
				UInt16 _anzP = Stream.ReadUInt16();
				Name = StringTable.Lookup(1231842579) + Stream.ReadString();
				ProfilName = StringTable.Lookup(1231842579) + Stream.ReadString();
				if (PFSXVersion < 7)
				{
					Datei = StringTable.Lookup(1231842603);
					Model = StringTable.Lookup(1231842603);
				}
				else
				{
					Datei = Stream.ReadString();
					Model = Stream.ReadString();
				}
				Reset();
				// The array is sized to the stored count, so AddFrame fills every slot without
				// growing or shifting. Frames past index 10000 are refused by AddFrame and
				// dropped, because its result is ignored.
				m_Spuren = new SignalSample[_anzSchichtenDaten];
				// Im Speicher entpacken
				using (MemoryStream _msMemory = new MemoryStream())
				{
					int iBytes = 0;
					BinaryReader Ref = Stream;
					byte[] arrUnZipped = null;
					iBytes = Stream.ReadInt32();
					int iZippedBytes = Stream.ReadInt32();
					arrUnZipped = new byte[iBytes];
					using (MemoryStream _msZipp = new MemoryStream())
					{
						byte[] arrZipped = Stream.ReadBytes(iZippedBytes);
						_msZipp.Write(arrZipped, 0, iZippedBytes);
						_msZipp.Position = 0;
						using (var _decomp = new GZipStream(_msZipp, CompressionMode.Decompress))
						{
							// GZipStream returns partial reads, so read until the declared size is there.
							int iRead = 0, iChunk;
							while (iRead < iBytes && (iChunk = _decomp.Read(arrUnZipped, iRead, iBytes - iRead)) > 0)
								iRead += iChunk;
						}
						_msMemory.Write(arrUnZipped, 0, iBytes);
						_msMemory.Position = 0;
						// The frame records that follow are read from this decompressed copy, not
						// from the file.
						Ref = new BinaryReader(_msMemory);
					}
					// Anzahl der Y-Daten für jede Schicht
					for (uint i = 0; i < _anzSchichtenDaten; i++)
					{
						// Anzahl an Werte pro Trace
						UInt16 _anzPTmp = _anzP;
						// neue Schicht erstellen
						var _Spur = new SignalSample(_anzP, _modiUndoMask, _zoom);
						// Anzahl der Bytes, die im Stream für dieses Zeitstempel aktiv sind
						int iByteCount = Ref.ReadInt32();
						string timeStempelRead = string.Empty;
						{
							byte[] arrReaded = Ref.ReadBytes(iByteCount);
							timeStempelRead = Encoding.ASCII.GetString(arrReaded);
						}
						// The timestamp is parsed only when all declared bytes arrived and the
						// length is positive; otherwise the frame keeps its default start time.
						// DateTime.Parse uses the current culture and throws on text it cannot
						// read.
						if (timeStempelRead.Length == iByteCount && iByteCount > 0)
							_Spur.SetStartTime(DateTime.Parse(timeStempelRead));
						float _wert = 0;
						UInt16 j = 0;
						// alle Y-Werte lesen
						for (j = 0; j < _anzPTmp; ++j)
						{
							// Wert x lesen
							_wert = (float)Ref.ReadDouble();
							_Spur.SetValue(j, _wert);
						}
						AddFrame(_Spur);
					}
					// Informer usw. schließen
					if (Ref != Stream)
						Ref.Dispose();
				}
			}
		}
		finally {
			if (_fsFile != null)
			{
				_fsFile.Dispose();
			}
		}
		return true;
	}
	/// <summary>
	/// Scans all filled frames, or only the last one when NurMittelSpur is set, using the first
	/// frame's point count. The seeds stay unless a value passes them, so the maximum is never
	/// below -140 and the minimum never above 50, and with no frames the seeds themselves are
	/// returned.
	/// </summary>
	public void GetValueRange(out double dMaxSpur, out double dMinSpur, ProfileData TrennungsStrich, bool NurMittelSpur)
	{
		dMaxSpur = -140;
		dMinSpur = 50;
		if (GetNumberSpectrum() < 0)
			return;
		for (uint _uiS = ((NurMittelSpur) ? (uint)GetNumberSpectrum() : 0); _uiS <= GetNumberSpectrum(); _uiS++)
		{
			for (UInt16 i = 0; i < m_Spuren[0].GetPointCount(); i++)
			{
				double _wert = m_Spuren[_uiS].GetCorrectedValue(i, TrennungsStrich, (TrennungsStrich != null));
				// max. Wert ermitteln
				if (dMaxSpur < _wert)
					dMaxSpur = _wert;
				// min. Wert ermitteln
				if (dMinSpur > _wert)
					dMinSpur = _wert;
			}
		}
	}
	/// <summary>
	/// Keeps the last five edge offsets of the frame at GetCount() - 1. When the next-to-last
	/// stored value is at least 50, the result is the mean from the first value of at least 50 to
	/// the end, so [10, 60, 70, 55] gives (60+70+55)/3 ≈ 61.7. Otherwise the new raw value is
	/// returned, and any exception gives 0.
	/// </summary>
	public float GetSmoothedValue(bool bHigh)
	{
		float mW = 0;
		try
		{
			mW = GetFrame(GetCount() - 1).FindEdgeOffset(bHigh);
			if (m_LetzteWerte.Count >= 5)
				m_LetzteWerte.RemoveAt(0);
			m_LetzteWerte.Add(mW);
			var iL = m_LetzteWerte.Count;
			if ((iL > 1) && (m_LetzteWerte.ElementAt(iL - 2) >= 50))
			{
				var index = m_LetzteWerte.FindIndex(x => x >= 50);
				mW = 0;
				for (int l = index; l < iL; l++)
					mW += m_LetzteWerte.ElementAt(l);
				mW /= (iL - index);
			}
		}
		catch
		{
			mW = 0;
		}
		return mW;
	}
}
