/// <summary>
/// Keeps up to 10240 records in a fixed array filled from index 0, with lastIndex marking the last
/// used slot, and reports problems to subscribers as change events instead of throwing. Records can
/// be exported to a text file with a chosen separator, saved to XML through a DataSet with two
/// tables (one row per record and one row per point), and loaded back from such a file.
/// CreateSchema defines the column names that SaveXml writes and LoadXml reads, so the three must
/// stay in step. LoadXml empties the store before reading, and the order in which it adds records
/// is what links each record to its points.
/// </summary>
internal sealed class RecordStore
{
	/// <summary>
	/// Subscriber list for error reports; changed only through AddChanged and RemoveChanged.
	/// </summary>
	private System.EventHandler changed;

	/// <summary>
	/// Slots 0..lastIndex hold records and every slot after them is null; ExportCsv and SaveXml
	/// stop at the first null slot.
	/// </summary>
	private Record[] records = new Record[10240];

	private System.Data.DataSet dataSet = new System.Data.DataSet(StringTable.Lookup(1231864708));

	/// <summary>
	/// -1 means the store is empty; GetCount is lastIndex + 1, so 10240 records still fit in a
	/// ushort.
	/// </summary>
	private int lastIndex = -1;

	public RecordStore()
	{
		Record.SetLog(this);
	}

	public void AddChanged(System.EventHandler handler)
	{
		// Lock-free subscribe: build the combined list from the value read, then swap it in only
		// if the field still holds that value; if another thread changed it in between,
		// CompareExchange returns the newer value and the loop retries with it.
		System.EventHandler current = changed;
		while (true)
		{
			System.EventHandler previous = current;
			System.EventHandler value = (System.EventHandler)System.Delegate.Combine(previous, handler);
			current = System.Threading.Interlocked.CompareExchange(ref changed, value, previous);
			if ((object)current == previous)
			{
				break;
			}
		}
	}

	public void RemoveChanged(System.EventHandler handler)
	{
		// Same compare-and-swap retry loop as AddChanged, removing the handler instead of adding
		// it.
		System.EventHandler current = changed;
		while (true)
		{
			System.EventHandler previous = current;
			System.EventHandler value = (System.EventHandler)System.Delegate.Remove(previous, handler);
			current = System.Threading.Interlocked.CompareExchange(ref changed, value, previous);
			if ((object)current == previous)
			{
				break;
			}
		}
	}

	private void OnChanged(LogEventArgs args)
	{
		// Errors reach subscribers as change events carrying a LogEventArgs. Without subscribers they
		// are dropped.
		changed?.Invoke(this, args);
	}

	public ushort GetCount()
	{
		return (ushort)(lastIndex + 1);
	}

	public void SetCount(ushort count)
	{
	}

	internal static string GetFileHeader()
	{
		return StringTable.Lookup(1231864041);
	}

	/// <summary>
	/// This marker is written into the first column of every record row on save, and LoadXml treats
	/// any row whose first column differs as invalid.
	/// </summary>
	internal static string GetRowKind()
	{
		return StringTable.Lookup(1231864813);
	}

	private void CreateSchema()
	{
		// The record table's 17 columns take their types by name through Type.GetType. The casts
		// in LoadXml (DateTime, ushort, double, uint, float, string) only succeed if the types of
		// these columns match them.
		System.Data.DataTable dataTable = dataSet.Tables.Add(StringTable.Lookup(1231864776));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895609), System.Type.GetType(StringTable.Lookup(1231838668))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895595), System.Type.GetType(StringTable.Lookup(1231838668))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895583), System.Type.GetType(StringTable.Lookup(1231853962))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895565), System.Type.GetType(StringTable.Lookup(1231838672))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895672), System.Type.GetType(StringTable.Lookup(1231838741))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895639), System.Type.GetType(StringTable.Lookup(1231838741))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895640), System.Type.GetType(StringTable.Lookup(1231895625))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895717), System.Type.GetType(StringTable.Lookup(1231895696))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895692), System.Type.GetType(StringTable.Lookup(1231838668))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895782), System.Type.GetType(StringTable.Lookup(1231838668))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895767), System.Type.GetType(StringTable.Lookup(1231838668))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895749), System.Type.GetType(StringTable.Lookup(1231838668))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895871), System.Type.GetType(StringTable.Lookup(1231838668))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895853), System.Type.GetType(StringTable.Lookup(1231838668))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895814), System.Type.GetType(StringTable.Lookup(1231838668))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895925), System.Type.GetType(StringTable.Lookup(1231838668))));
		dataTable.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895919), System.Type.GetType(StringTable.Lookup(1231838668))));
		// The point table is added only when it is not already in the data set. Its id column
		// comes first, followed by text, two coordinates and two more text columns.
		if (!dataSet.Tables.Contains(StringTable.Lookup(1231895902)))
		{
			System.Data.DataTable dataTable2 = dataSet.Tables.Add(StringTable.Lookup(1231895902));
			dataTable2.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895885), System.Type.GetType(StringTable.Lookup(1231838672))));
			dataTable2.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895996), System.Type.GetType(StringTable.Lookup(1231838668))));
			dataTable2.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231844084), System.Type.GetType(StringTable.Lookup(1231895696))));
			dataTable2.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231844092), System.Type.GetType(StringTable.Lookup(1231895696))));
			dataTable2.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895981), System.Type.GetType(StringTable.Lookup(1231838668))));
			dataTable2.Columns.Add(new System.Data.DataColumn(StringTable.Lookup(1231895952), System.Type.GetType(StringTable.Lookup(1231838668))));
		}
	}

	public bool ExportCsv(string fileName, char separator)
	{
		bool result = true;
		// An empty store writes no file and reports no error.
		if (lastIndex < 0)
		{
			return false;
		}
		try
		{
			System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(fileName, append: false);
			try
			{
				// Output is a title line, then a column-header line, then two lines per record: a
				// summary line and a line of its bits. The date uses the current culture while the
				// numbers use the invariant culture.
				streamWriter.WriteLine(StringTable.Lookup(1231841377) + GetFileHeader());
				streamWriter.WriteLine(StringTable.Lookup(1231841591) + separator.ToString() + StringTable.Lookup(1231841594) + separator.ToString() + StringTable.Lookup(1231895941) + separator.ToString() + StringTable.Lookup(1231895640) + separator.ToString() + StringTable.Lookup(1231896053) + separator.ToString() + StringTable.Lookup(1231896036));
				foreach (Record record in records)
				{
					if (record == null)
					{
						break;
					}
					streamWriter.WriteLine(record.GetCreatedAt().ToShortDateString() + separator.ToString() + record.GetCreatedAt().ToString(StringTable.Lookup(1231841551)) + separator.ToString() + record.GetPeriod().ToString(StringTable.Lookup(1231841297), System.Globalization.CultureInfo.InvariantCulture) + separator.ToString() + record.GetFrequency() + separator.ToString() + record.GetScale().ToString(StringTable.Lookup(1231841297), System.Globalization.CultureInfo.InvariantCulture) + separator.ToString() + record.GetGain().ToString(StringTable.Lookup(1231841293), System.Globalization.CultureInfo.InvariantCulture));
					string text = string.Empty;
					// Bits are joined with the caller's separator; for example 3 bits of 1, 0, 1
					// with ';' give "1;0;1".
					for (ushort bit = 0; bit < record.GetBitCount(); bit++)
					{
						if (bit != 0)
						{
							text += separator.ToString();
						}
						text += record.GetBit(bit).ToString();
					}
					streamWriter.WriteLine(text);
				}
			}
			finally
			{
				((System.IDisposable)streamWriter)?.Dispose();
			}
		}
		catch (System.Exception ex)
		{
			// Any I/O failure is sent to subscribers and turns into a false result; the writer is
			// still disposed by the finally block.
			ReportError(ex.Message.ToString());
			result = false;
		}
		return result;
	}

	public bool SaveXml(string fileName)
	{
		bool result = true;
		string text;
		// Clear removes rows but keeps the tables, so the schema is built only once, on the first
		// save, and every later save reuses it.
		dataSet.Clear();
		if (dataSet.Tables.Count == 0)
		{
			CreateSchema();
		}
		try
		{
			// pointIndex and pointId both count every point across all records and advance in step.
			// The index list stored on a record therefore names the id of each of its rows in the
			// point table. For example, if record 0 has 2 points and record 1 has 3, they store
			// 0,1 and 2,3,4.
			int pointIndex = 0;
			int pointId = 0;
			for (int i = 0; i < records.Length && records[i] != null; i++)
			{
				text = string.Empty;
				System.Data.DataRow dataRow = dataSet.Tables[StringTable.Lookup(1231864776)].NewRow();
				dataRow[StringTable.Lookup(1231895609)] = GetRowKind();
				// The description column always gets a value; a null description is saved as an
				// empty string.
				if (records[i].GetDescription() != null)
				{
					dataRow[StringTable.Lookup(1231895595)] = records[i].GetDescription();
				}
				else
				{
					dataRow[StringTable.Lookup(1231895595)] = string.Empty;
				}
				dataRow[StringTable.Lookup(1231895583)] = records[i].GetCreatedAt();
				dataRow[StringTable.Lookup(1231895565)] = records[i].GetBitCount();
				dataRow[StringTable.Lookup(1231895672)] = records[i].GetPeriod();
				dataRow[StringTable.Lookup(1231895639)] = records[i].GetScale();
				dataRow[StringTable.Lookup(1231895640)] = records[i].GetFrequency();
				dataRow[StringTable.Lookup(1231895717)] = records[i].GetGain();
				// Records with no points leave the point-index column null, and LoadXml then adds
				// null to its list for that record.
				if (records[i].GetPulseCount() > 0)
				{
					int j;
					for (j = 0; j < records[i].GetPulseCount(); j++)
					{
						if (!string.IsNullOrEmpty(text))
						{
							text = text + StringTable.Lookup(1231896017) + pointIndex;
						}
						else
						{
							text += pointIndex;
						}
						pointIndex++;
					}
					dataRow[StringTable.Lookup(1231895692)] = text;
				}
				text = string.Empty;
				// Bits is read without a null check, unlike the optional arrays below, so every
				// saved record needs a bits array.
				for (int k = 0; k < records[i].Bits.Length; k++)
				{
					if (!string.IsNullOrEmpty(text))
					{
						text = text + StringTable.Lookup(1231896017) + records[i].Bits[k];
					}
					else
					{
						text += records[i].Bits[k];
					}
				}
				dataRow[StringTable.Lookup(1231895782)] = text;
				text = string.Empty;
				// Each optional array that is null leaves its column null, and LoadXml uses that
				// null value to tell that the array was absent.
				if (records[i].RunStarts != null)
				{
					for (int l = 0; l < records[i].RunStarts.Length; l++)
					{
						if (!string.IsNullOrEmpty(text))
						{
							text = text + StringTable.Lookup(1231896017) + records[i].RunStarts[l];
						}
						else
						{
							text += records[i].RunStarts[l];
						}
					}
					dataRow[StringTable.Lookup(1231895767)] = text;
				}
				text = string.Empty;
				if (records[i].RunValues != null)
				{
					for (int m = 0; m < records[i].RunValues.Length; m++)
					{
						if (!string.IsNullOrEmpty(text))
						{
							text = text + StringTable.Lookup(1231896017) + records[i].RunValues[m];
						}
						else
						{
							text += records[i].RunValues[m];
						}
					}
					dataRow[StringTable.Lookup(1231895749)] = text;
				}
				text = string.Empty;
				if (records[i].Symbols != null)
				{
					for (int n = 0; n < records[i].Symbols.Length; n++)
					{
						if (!string.IsNullOrEmpty(text))
						{
							text = text + StringTable.Lookup(1231896017) + records[i].Symbols[n];
						}
						else
						{
							text += records[i].Symbols[n];
						}
					}
					dataRow[StringTable.Lookup(1231895871)] = text;
				}
				text = string.Empty;
				if (records[i].Positions != null)
				{
					for (int j = 0; j < records[i].Positions.Length; j++)
					{
						if (!string.IsNullOrEmpty(text))
						{
							text = text + StringTable.Lookup(1231896017) + records[i].Positions[j];
						}
						else
						{
							text += records[i].Positions[j];
						}
					}
					dataRow[StringTable.Lookup(1231895853)] = text;
				}
				text = string.Empty;
				if (records[i].Labels != null)
				{
					for (int j = 0; j < records[i].Labels.Length; j++)
					{
						if (!string.IsNullOrEmpty(text))
						{
							text = text + StringTable.Lookup(1231896017) + records[i].Labels[j];
						}
						else
						{
							text += records[i].Labels[j];
						}
					}
					dataRow[StringTable.Lookup(1231895814)] = text;
				}
				text = string.Empty;
				if (records[i].LabelPositions != null)
				{
					for (int j = 0; j < records[i].LabelPositions.Length; j++)
					{
						if (!string.IsNullOrEmpty(text))
						{
							text = text + StringTable.Lookup(1231896017) + records[i].LabelPositions[j];
						}
						else
						{
							text += records[i].LabelPositions[j];
						}
					}
					dataRow[StringTable.Lookup(1231895925)] = text;
				}
				// The encoding is stored by its enum name; a value that is none of these four
				// leaves the column null.
				if (records[i].GetChip() == Record.RecordEncoding.Pt2264)
				{
					dataRow[StringTable.Lookup(1231895919)] = Record.RecordEncoding.Pt2264.ToString();
				}
				else if (Record.RecordEncoding.Ht12 == records[i].GetChip())
				{
					dataRow[StringTable.Lookup(1231895919)] = Record.RecordEncoding.Ht12.ToString();
				}
				else if (Record.RecordEncoding.EXTERNAL == records[i].GetChip())
				{
					dataRow[StringTable.Lookup(1231895919)] = Record.RecordEncoding.EXTERNAL.ToString();
				}
				else if (Record.RecordEncoding.NONE == records[i].GetChip())
				{
					dataRow[StringTable.Lookup(1231895919)] = Record.RecordEncoding.NONE.ToString();
				}
				dataSet.Tables[StringTable.Lookup(1231864776)].Rows.Add(dataRow);
				// Point rows go in only after their record row, in the same order in which the
				// indices were numbered above, so a point's position in the point table equals its
				// id.
				if (records[i].GetPulseCount() <= 0)
				{
					continue;
				}
				for (int j = 0; j < records[i].GetPulseCount(); j++)
				{
					System.Data.DataRow pointRow = dataSet.Tables[StringTable.Lookup(1231895902)].NewRow();
					pointRow[StringTable.Lookup(1231895885)] = pointId;
					pointRow[StringTable.Lookup(1231895996)] = StringTable.Lookup(1231896025);
					pointRow[StringTable.Lookup(1231844084)] = records[i].Pulses[j].GetX();
					pointRow[StringTable.Lookup(1231844092)] = records[i].Pulses[j].GetY();
					pointRow[StringTable.Lookup(1231895981)] = records[i].Pulses[j].GetText();
					pointRow[StringTable.Lookup(1231895952)] = string.Empty;
					dataSet.Tables[StringTable.Lookup(1231895902)].Rows.Add(pointRow);
					pointId++;
				}
			}
			// WriteSchema embeds the column types in the file, so ReadXml restores typed columns
			// and the casts in LoadXml work.
			dataSet.WriteXml(fileName, System.Data.XmlWriteMode.WriteSchema);
		}
		catch (System.Xml.XmlException ex)
		{
			// XML errors get an extra prefix; other failures report only the exception message.
			ReportError(StringTable.Lookup(1231896011) + ex.Message.ToString());
			result = false;
		}
		catch (System.Exception ex)
		{
			ReportError(ex.Message.ToString());
			result = false;
		}
		return result;
	}

	public bool LoadXml(string fileName)
	{
		bool result = true;
		ushort bitCount = 0;
		double period = 0.0;
		double scale = 0.0;
		uint frequency = 0u;
		float gain = 0f;
		byte[] bits = null;
		string cell = null;
		string text = null;
		string description = null;
		try
		{
			// The store is emptied and the data set replaced, so nothing from earlier loads or
			// saves remains, and records start at index 0 again.
			Clear();
			// One entry per record row, null when the row has no points, so entry j belongs to
			// records[j] as long as every AddRecord below succeeds.
			System.Collections.Generic.List<ushort[]> list = new System.Collections.Generic.List<ushort[]>();
			dataSet = new System.Data.DataSet(StringTable.Lookup(1231864708));
			// For a missing file, empty tables are built instead; both Select calls then return no
			// rows and the load succeeds with an empty store.
			if (!System.IO.File.Exists(fileName))
			{
				CreateSchema();
			}
			if (dataSet.Tables.Count == 0)
			{
				dataSet.ReadXml(fileName);
			}
			System.Data.DataRow[] recordRows = dataSet.Tables[StringTable.Lookup(1231864776)].Select();
			if (recordRows.Length != 0)
			{
				for (int i = 0; i < recordRows.Length; i++)
				{
					System.Data.DataRow dataRow = recordRows[i];
					ushort[] runStarts = null;
					byte[] runValues = null;
					byte[] symbols = null;
					uint[] positions = null;
					string[] labels = null;
					uint[] labelPositions = null;
					// Required columns are cast directly; a null or wrongly typed value throws,
					// the catch below reports it, and records added before that row remain in the
					// store.
					System.DateTime createdAt = (System.DateTime)dataRow[StringTable.Lookup(1231895583)];
					bitCount = (ushort)dataRow[StringTable.Lookup(1231895565)];
					period = (double)dataRow[StringTable.Lookup(1231895672)];
					scale = (double)dataRow[StringTable.Lookup(1231895639)];
					frequency = (uint)dataRow[StringTable.Lookup(1231895640)];
					gain = (float)dataRow[StringTable.Lookup(1231895717)];
					cell = null;
					if (dataRow[StringTable.Lookup(1231895767)] != System.DBNull.Value)
					{
						cell = (string)dataRow[StringTable.Lookup(1231895767)];
						runStarts = System.Array.ConvertAll(cell.Split(';'), (string value) => ushort.Parse(value));
					}
					// Unlike the other arrays, the bits column is read without a null check.
					cell = (string)dataRow[StringTable.Lookup(1231895782)];
					bits = System.Array.ConvertAll(cell.Split(';'), (string value) => byte.Parse(value));
					if (dataRow[StringTable.Lookup(1231895749)] != System.DBNull.Value)
					{
						cell = (string)dataRow[StringTable.Lookup(1231895749)];
						runValues = System.Array.ConvertAll(cell.Split(';'), (string value) => byte.Parse(value));
					}
					if (dataRow[StringTable.Lookup(1231895871)] != System.DBNull.Value)
					{
						cell = (string)dataRow[StringTable.Lookup(1231895871)];
						symbols = System.Array.ConvertAll(cell.Split(';'), (string value) => byte.Parse(value));
					}
					if (dataRow[StringTable.Lookup(1231895692)] != System.DBNull.Value)
					{
						cell = (string)dataRow[StringTable.Lookup(1231895692)];
						list.Add(System.Array.ConvertAll(cell.Split(';'), (string value) => ushort.Parse(value)));
					}
					else
					{
						list.Add(null);
					}
					// Defaults to the marker that stands for no encoding stored; the validity
					// checks compare against it.
					text = StringTable.Lookup(1231840785);
					if (dataRow[StringTable.Lookup(1231895919)] != System.DBNull.Value)
					{
						text = (string)dataRow[StringTable.Lookup(1231895919)];
					}
					// An invalid row is reported, but a record is still
					// built and added from it.
					bool valid = true;
					// When the row-kind column is null, cell still holds whichever column was read
					// last, and that value is what gets compared and reported.
					if (dataRow[StringTable.Lookup(1231895609)] != System.DBNull.Value)
					{
						cell = (string)dataRow[StringTable.Lookup(1231895609)];
					}
					if (cell == GetRowKind())
					{
						// description is declared outside the loop, so a row with a null
						// description keeps the previous row's value.
						if (dataRow[StringTable.Lookup(1231895595)] != System.DBNull.Value)
						{
							description = (string)dataRow[StringTable.Lookup(1231895595)];
						}
						// An encoding other than the default requires the positions column.
						if (text != StringTable.Lookup(1231840785) && dataRow[StringTable.Lookup(1231895853)] == System.DBNull.Value)
						{
							valid = false;
						}
						if (valid && dataRow[StringTable.Lookup(1231895853)] != System.DBNull.Value)
						{
							// A row with the positions column but the default encoding is treated as
							// invalid, and its positions, labels and label positions are not read.
							if (text == StringTable.Lookup(1231840785))
							{
								valid = false;
							}
							if (valid)
							{
								cell = (string)dataRow[StringTable.Lookup(1231895853)];
								positions = System.Array.ConvertAll(cell.Split(';'), (string value) => uint.Parse(value));
							}
							// With positions present, the labels and label-positions columns are
							// both required; a missing one marks the row invalid and leaves the
							// rest unread.
							if (valid && dataRow[StringTable.Lookup(1231895814)] != System.DBNull.Value)
							{
								cell = (string)dataRow[StringTable.Lookup(1231895814)];
								labels = cell.Split(';');
							}
							else
							{
								valid = false;
							}
							if (valid && dataRow[StringTable.Lookup(1231895925)] != System.DBNull.Value)
							{
								cell = (string)dataRow[StringTable.Lookup(1231895925)];
								labelPositions = System.Array.ConvertAll(cell.Split(';'), (string value) => uint.Parse(value));
							}
							else
							{
								valid = false;
							}
						}
					}
					else
					{
						valid = false;
					}
					if (!valid)
					{
						ReportError(StringTable.Lookup(1231896108) + System.Environment.NewLine + cell);
					}
					// The chip is set only when the stored name matches one of the four encodings;
					// otherwise the record keeps whatever encoding its constructor gave it.
					Record record = new Record(period, scale, bitCount, frequency, gain);
					record.CreatedAt = createdAt;
					if (text == Record.RecordEncoding.Pt2264.ToString())
					{
						record.SetChip(Record.RecordEncoding.Pt2264);
					}
					else if (text == Record.RecordEncoding.Ht12.ToString())
					{
						record.SetChip(Record.RecordEncoding.Ht12);
					}
					else if (text == Record.RecordEncoding.EXTERNAL.ToString())
					{
						record.SetChip(Record.RecordEncoding.EXTERNAL);
					}
					else if (text == Record.RecordEncoding.NONE.ToString())
					{
						record.SetChip(Record.RecordEncoding.NONE);
					}
					// Run starts are assigned only when read, while the other arrays are assigned
					// even when null.
					if (runStarts != null)
					{
						record.RunStarts = runStarts;
					}
					record.Bits = bits;
					record.RunValues = runValues;
					record.Symbols = symbols;
					record.Positions = positions;
					record.Labels = labels;
					record.LabelPositions = labelPositions;
					record.SetDescription(description);
					AddRecord(record);
				}
			}
			System.Data.DataRow[] pointRows = dataSet.Tables[StringTable.Lookup(1231895902)].Select();
			if (pointRows.Length != 0)
			{
				for (int j = 0; j < list.Count; j++)
				{
					if (list[j] == null)
					{
						continue;
					}
					for (int k = 0; k < list[j].Length; k++)
					{
						// A stored index is used as a position in the point table's rows, not
						// looked up through the id column, so this depends on the row order that
						// SaveXml produces.
						System.Data.DataRow pointRow = pointRows[list[j][k]];
						records[j].AddPulse((float)pointRow[StringTable.Lookup(1231844084)], (float)pointRow[StringTable.Lookup(1231844092)], (string)pointRow[StringTable.Lookup(1231895981)]);
					}
				}
			}
		}
		catch (System.Xml.XmlException ex)
		{
			ReportError(StringTable.Lookup(1231896144) + ex.Message.ToString());
			result = false;
		}
		catch (System.Exception ex)
		{
			ReportError(ex.Message.ToString());
			result = false;
		}
		return result;
	}

	public Record GetRecord(ushort index)
	{
		// With an empty store lastIndex is -1, so every index is rejected and null is returned.
		if (index <= lastIndex)
		{
			return records[index];
		}
		return null;
	}

	/// <summary>
	/// Full once slot 10239, the last in the array, is used.
	/// </summary>
	public bool IsFull()
	{
		return lastIndex >= records.Length - 1;
	}

	public void Clear()
	{
		if (records != null)
		{
			System.Array.Clear(records, 0, records.Length);
		}
		// A fresh array replaces the cleared one, so any caller that still holds the old array
		// does not see records added later.
		records = new Record[10240];
		lastIndex = -1;
	}

	public bool AddRecord(Record record)
	{
		try
		{
			// A full store rejects the record and returns false without reporting an error.
			if (IsFull())
			{
				return false;
			}
			lastIndex++;
			records[lastIndex] = record;
		}
		catch (System.Exception)
		{
			return false;
		}
		return true;
	}

	public void ReportError(string message)
	{
		// Errors are wrapped in LogEventArgs and raised through the same change event that
		// subscribers register for.
		OnChanged(new LogEventArgs(message));
	}
}
