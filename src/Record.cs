/*
 * Holds one sampled two-level signal together with its measurement conditions, and turns it into
 * decoded symbols and readable labels. Samples in Bits come from the constructor or LoadBits and
 * can be cut by TrimTo. FillShortGaps bridges short low gaps and builds the paired run arrays.
 * Classify sorts run widths into short or long low and high pulse kinds, which Decode (groups of
 * four) or DecodeSimple (pairs) match against fixed patterns. Save writes the runs behind a
 * header, and Load reads symbols and labels back. Save and Load report failures through one static
 * RecordStore that all instances share.
 */
using System;
using System.IO;
using System.Collections.Generic;

internal sealed partial class Record
{
    internal byte[] Bits;            // Abtastwerte des Signals (0 = low, 1 = high)
    internal byte[] Symbols;         // decodierte Symbole (HT12/PT2264)
    internal uint[] Positions;       // Bitoffsets der decodierten Symbole
    internal string[] Labels;        // die decodierten Daten als lesbarer String
    internal uint[] LabelPositions;  // Bitoffsets der lesbaren Einträge

    /// <summary>
    /// Array copy of geoData, rebuilt on every AddPulse so that GetPulse and GetPulseCount see the
    /// same entries as the list.
    /// </summary>
    internal Measurement[] Pulses;

    /// <summary>
    /// Shared by all records. Save and Load call ReportError on it in their failure paths, so
    /// SetLog must run before those paths can be reached.
    /// </summary>
    private static RecordStore log;
    internal DateTime CreatedAt;
    private double period;
    /// <summary>
    /// Number of samples in Bits. The constructor and TrimTo set it, and Save refuses to write
    /// while it is zero.
    /// </summary>
    private ushort bitCount;
    private double scale;
    private float gain;
    private uint frequency;
    private string filePath;
    private string description;
    /// <summary>
    /// FillShortGaps adds two entries (old value, new value) at each level change, both with the
    /// same start. Consecutive entries therefore often share a start: Classify skips such
    /// zero-width pairs and Save writes only every second entry.
    /// </summary>
    internal byte[] RunValues;       // Wert (0/1) je Lauf
    internal ushort[] RunStarts;     // Startposition je Lauf
    /// <summary>
    /// Of these values, only EXTERNAL changes behaviour here: Save then builds the path from an
    /// environment variable and omits the metadata lines.
    /// </summary>
    private Record.RecordEncoding chip = Record.RecordEncoding.NONE;
    private List<Measurement> geoData = new List<Measurement>();

    /// <summary>
    /// Low, HIGH and FLOATING match the symbol values 0, 1 and 2 that Decode produces. Success and
    /// FAIL match the end markers 254 and 255, and their ToString names become label texts.
    /// </summary>
    public enum ResultCode
    {
        Low = 0,
        HIGH = 1,
        FLOATING = 2,
        Success = 254,
        FAIL = 255
    }

    public enum RecordEncoding
    {
        Pt2264 = 0,
        Ht12 = 1,
        EXTERNAL = 250,
        NONE = 255
    }

    /// <summary>
    /// Bits stays null, so every method that reads Bits needs it assigned before use.
    /// </summary>
    public Record()
    {
        CreatedAt = DateTime.Now;
        bitCount = 0;
        period = 0.0d;
        Bits = null;
        scale = 0.0d;
        frequency = 0;
        gain = 0.0f;
    }

    /// <summary>
    /// Allocates Bits with bitCount samples, all zero, ready for LoadBits.
    /// </summary>
    public Record(double period, double scale, ushort bitCount, uint frequency, float gain)
    {
        // Objekt mit Initialisierung der Messbedingungen erzeugen
        CreatedAt = DateTime.Now;
        this.bitCount = bitCount;
        this.period = period;
        Bits = new byte[this.bitCount];

        this.scale = scale;
        this.frequency = frequency;
        this.gain = gain;

        for (int i = 0; i < this.bitCount; i++)
        {
            Bits[i] = 0;
        }
    }

    public static void SetLog(RecordStore store)
    {
        Record.log = store;
    }

    public static RecordStore GetLog()
    {
        return Record.log;
    }

    public System.DateTime GetCreatedAt()
    {
        return CreatedAt;
    }

    public double GetPeriod()
    {
        return period;
    }

    public ushort GetBitCount()
    {
        return bitCount;
    }

    /// <summary>
    /// Counts run entries rather than level changes. Because each change adds two entries, this is
    /// roughly twice the number of changes.
    /// </summary>
    public ushort GetRunCount()
    {
        // liefert die Anzahl der Läufe
        if (RunStarts != null)
            return (ushort)RunStarts.Length;

        return 0;
    }

    public double GetScale()
    {
        return scale;
    }

    public float GetGain()
    {
        return gain;
    }

    public uint GetFrequency()
    {
        return frequency;
    }

    public string GetFilePath()
    {
        return filePath;
    }

    public string GetDescription()
    {
        return description;
    }

    public void SetDescription(string text)
    {
        description = text;
    }

    /// <summary>
    /// Returns null when there are no pulses or the index is past the end.
    /// </summary>
    public Measurement GetPulse(int index)
    {
        if (Pulses != null && Pulses.Length != 0)
        {
            if (index < Pulses.Length)
            {
                return Pulses[index];
            }
            else { return null; }
        }
        else { return null; }
    }

    /// <summary>
    /// Rebuilding the array on each call keeps Pulses in step with the list, at a cost that grows
    /// with the number of pulses.
    /// </summary>
    public void AddPulse(float x, float y, string text)
    {
        Measurement measurement = new Measurement(x, y, text);
        // add to list...
        geoData.Add(measurement);
        // and to array
        Pulses = geoData.ToArray();
    }

    public int GetPulseCount()
    {
        if (Pulses != null && Pulses.Length != 0)
        {
            return Pulses.Length;
        }
        else { return 0; }
    }

    /// <summary>
    /// Characters are unpacked most significant bit first, eight samples each, and the last two
    /// characters are skipped. For example, 'A' (65 = 01000001) fills Bits[0..7] with
    /// 0,1,0,0,0,0,0,1. Bits must already hold at least (text.Length - 2) * 8 samples, and text of
    /// two characters or fewer writes nothing.
    /// </summary>
    public void LoadBits(string text)
    {
        // jedes Zeichen liefert 8 Bits
        for (int i = 0; i < (text.Length - 2); i++)
        {
            byte y = Convert.ToByte(text[i]);

            for (int l = 7; l >= 0; l--)
            {
                int v = (y >> l) & 1;
                Bits[i * 8 + (7 - l)] = (byte)v;
            }
        }
    }

    public byte GetBit(ushort position)
    {
        return Bits[position];
    }

    /// <summary>
    /// Needs RunStarts to be built. An index past the end yields start 0 and value 0; Decode relies
    /// on this when its offset equals the run count.
    /// </summary>
    public void GetRunInfo(ushort index, out ushort start, out byte value)
    {
        // liefert Startposition und Wert (0, 1) des Laufes an der Stelle index
        if (index < RunStarts.Length)
        {
            start = RunStarts[index];
            value = RunValues[index];
        }
        else
        {
            start = 0;
            value = 0;
        }
    }

    /// <summary>
    /// 255 is the same value as the FAIL marker, so a missing symbol reads like a failed one.
    /// </summary>
    public byte GetSymbol(int index)
    {
        if (Symbols != null && index < Symbols.Length)
        {
            return Symbols[index];
        }

        return 255;
    }

    /// <summary>
    /// A missing label comes back as the text "FAIL".
    /// </summary>
    public string GetLabel(int index)
    {
        if (Labels != null && index < Labels.Length)
        {
            return Labels[index];
        }

        return ResultCode.FAIL.ToString();
    }

    /// <summary>
    /// -1 marks a missing position; the same rule holds for GetLabelPosition.
    /// </summary>
    public int GetPosition(int idx)
    {
        if (Positions != null && idx < Positions.Length)
        {
            return (int)Positions[idx];
        }
        else
        {
            return -1;
        }
    }

    public int GetLabelPosition(int idx)
    {
        if (LabelPositions != null && idx < LabelPositions.Length)
        {
            return (int)LabelPositions[idx];
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Symbols must have been set by Decode, DecodeSimple or Load before this is called.
    /// </summary>
    public int GetSymbolCount()
    {
        return Symbols.Length;
    }

    public int GetLabelCount()
    {
        return Labels.Length;
    }

    /// <summary>
    /// Longest stretch of consecutive samples equal to value. For example, with 1,1,0,1,1,1 and
    /// value 1, the runs are 2 and 3, and the final run is closed after the loop, giving 3.
    /// </summary>
    public ushort MaxRunOf(byte value)
    {
        // liefert die Breite der längsten Zeitscheibe
        ushort longest = 0;
        ushort current = 0;

        for (int i = 0; i < Bits.Length; i++)
        {
            if (Bits[i] == value)
            {
                // solange der Wert der gleiche ist, erhöhe die Zeit
                current++;
            }
            else
            {
                if (current > longest)
                {
                    longest = current;
                }
                current = 0;
            }
        }

        // der letzte Lauf endet mit dem Signal
        if (current > longest)
        {
            longest = current;
        }

        return longest;
    }

    /// <summary>
    /// Shortest stretch of consecutive samples equal to value, starting from Bits.Length - 1. If
    /// the value never occurs, or fills every sample, the result is Length - 1. For example, with
    /// 0,1,1,0,1 and value 1, the runs are 2 and 1, giving 1.
    /// </summary>
    public ushort MinRunOf(byte value)
    {
        // liefert die Breite der kürzesten Zeitscheibe
        ushort shortest = (ushort)(Bits.Length - 1);
        ushort current = 0;

        for (int i = 0; i < Bits.Length; i++)
        {
            if (Bits[i] == value)
            {
                // solange der Wert der gleiche ist, erhöhe die Zeit
                current++;
            }
            else
            {
                if (current > 0)
                {
                    if (current < shortest)
                    {
                        shortest = current;
                    }
                    current = 0;
                }
            }
        }

        // der letzte Lauf endet mit dem Signal
        if (current > 0 && current < shortest)
        {
            shortest = current;
        }

        return shortest;
    }

    /// <summary>
    /// Twice the mean length of the high runs that end in a falling edge. A high run's length is
    /// added to total at the first low sample after it, and that run is then cleared. For example,
    /// with 0,1,1,0,1,1,1,1,0 the high runs are 2 and 4 and there are 2 edges, so 6 / 2 * 2 = 6. A
    /// trailing high run is not counted. With no falling edge the float division yields infinity or
    /// NaN, and total, being a ushort, wraps above 65535.
    /// </summary>
    private float GetAverageRun()
    {
        ushort highCount = 0; // Länge des laufenden high-Abschnitts
        int lowCount = 0;     // Länge des laufenden low-Abschnitts

        ushort total = 0;

        float edges = 0f; // erhöht um 1 bei Flanke von 1 auf 0

        int lastValue = 0; // der letzte Wert des Signals

        for (int i = 0; i < Bits.Length; i++)
        {
            byte value = Bits[i];

            // A sample lower than the previous one is a falling edge from 1 to 0.
            if (value < lastValue)
            {
                edges += 1.0f;
            }

            if (value == 0)
            {
                lowCount++;
            }
            else
            {
                highCount++;
                lowCount = 0;
            }

            // True only on low samples, and highCount was already cleared after the first low
            // sample of a gap, so each high run is added exactly once.
            if (lowCount != 0)
            {
                total += highCount;
                highCount = 0;
            }

            if (lowCount > highCount * 4)
                highCount = 0;

            lastValue = value;
        }

        return total / edges * 2f;
    }

    /// <summary>
    /// Average run length in seconds: 6 samples at a frequency of 1000 give 0.006. A frequency of
    /// zero makes the reciprocal infinite.
    /// </summary>
    private float GetTickDuration()
    {
        float v3 = (float)System.Math.Pow(frequency, -1);
        return GetAverageRun() * v3;
    }

    /// <summary>
    /// Reciprocal of the tick duration, which comes to frequency divided by the average run: 1000 /
    /// 6 ≈ 166.7 in the example above.
    /// </summary>
    public float GetTickPeriod()
    {
        return (float)System.Math.Pow(GetTickDuration(), -1);
    }

    /// <summary>
    /// Longest low gap that FillShortGaps bridges: four times the average run, so 6 gives 24.
    /// </summary>
    private float GetMaxGap()
    {
        return GetAverageRun() * 4f;
    }

    public bool HasRuns()
    {
        // liefert true falls Laufdaten existieren
        if (RunValues != null)
            return true;
        else
            return false;
    }

    public void SetChip(Record.RecordEncoding encoding)
    {
        chip = encoding;
    }

    public Record.RecordEncoding GetChip()
    {
        return chip;
    }

    /// <summary>
    /// Two passes. The first copies Bits into filled but turns a low gap into ones when a high
    /// sample follows within edge_min samples of the falling edge; longer gaps stay zero. The
    /// second turns filled into run entries. Average run 6 gives edge_min 24, so a 10-sample gap is
    /// filled and a 30-sample gap is kept.
    /// </summary>
    public void FillShortGaps()
    {
        // füllt kurze low-Lücken und bildet daraus die Läufe
        int i;
        byte current;

        ushort edge_min = (ushort)System.Math.Round(GetMaxGap());
        byte[] filled = new byte[Bits.Length];

        byte lastValue = 0;

        for (i = 0; i < Bits.Length; i++)
        {
            byte value = Bits[i];

            int next = i;

            // Only a falling edge starts the search. After a bridged gap, i jumps to the high
            // sample that ended it, which has already been written to filled.
            if (value == 0 && lastValue == 1)
            {
                // suche innerhalb von edge_min die nächste Flanke auf high
                for (; next <= (i + edge_min) && next < Bits.Length; next++)
                {
                    if (Bits[next] == 1)
                    {
                        for (int j = i; j <= next; j++)
                            filled[j] = 1;

                        break;
                    }
                }
            }
            else
            {
                filled[i] = Bits[i];
            }

            // If the search ran to the end of the signal, i is left unchanged, and the remaining
            // samples keep their default zero in filled.
            if (next < Bits.Length)
            {
                i = next;
                lastValue = Bits[i];
            }
        }

        List<byte> values = new List<byte>();
        List<ushort> starts = new List<ushort>();

        byte previous = 255;
        ushort index;

        // The first sample adds one entry at start 0. Each change adds the old and new value at
        // index - 1, and the last sample always adds a closing pair. For example, filled 1,1,0,0,0
        // gives RunValues 1,1,0,0,0 and RunStarts 0,1,1,3,3.
        for (index = 0; index < filled.Length; index++)
        {
            if (index == 0)
            {
                previous = filled[0];
                values.Add(previous);
                starts.Add(0);
            }
            else
            {
                current = filled[index];

                if (current != previous || index == (filled.Length - 1))
                {
                    values.Add(previous);
                    starts.Add((ushort)(index - 1));

                    values.Add(current);
                    starts.Add((ushort)(index - 1));

                    previous = current;
                }
            }
        }

        RunValues = values.ToArray();
        RunStarts = starts.ToArray();
    }

    /// <summary>
    /// Collects each non-zero width RunStarts[l+1] - RunStarts[l] as low or high according to
    /// RunValues[l]. It splits each sorted set into a short and a long group and averages both. It
    /// then emits, in signal order, one kind per width: whichever average the width is nearer to
    /// decides, and ties go to the short kind.
    /// </summary>
    private PulseKind[] Classify()
    {
        // ordnet jedem Lauf eine kurze oder lange low/high Pulsart zu

        List<int> lowRuns = new List<int>();
        List<int> highRuns = new List<int>();

        List<PulseKind> kinds = new List<PulseKind>();

        int pt2262_cw_center;

        int tcnt_c2h = 0;
        int tcnt_h2c = 0;
        int c2h_sum = 0;
        int h2c_sum = 0;
        int c2h_av = 0;
        int h2c_av = 0;

        int tcnt_l2c = 0;
        int tcnt_c2l = 0;
        int l2c_sum = 0;
        int c2l_sum = 0;
        int l2c_av = 0;
        int c2l_av = 0;

        int l;
        for (l = 0; l < RunStarts.Length; l++)
        {
            if (l + 1 < RunStarts.Length)
            {
                if (RunStarts[l + 1] != RunStarts[l])
                {
                    if (RunValues[l] == 0)
                    {
                        lowRuns.Add(RunStarts[l + 1] - RunStarts[l]);
                    }
                    else
                    {
                        highRuns.Add(RunStarts[l + 1] - RunStarts[l]);
                    }
                }
            }
        }

        lowRuns.Sort();
        highRuns.Sort();

        int x = 0; // die kürzeste low-Breite

        if (lowRuns.Count > 0)
        {
            x = lowRuns[0];
        }

        // Low widths up to twice the shortest one count as short. For example, widths 3,3,9,9 give
        // a short average of 3 and a long average of 9.
        foreach (int width in lowRuns)
        {
            if (width <= (x * 2))
            {
                h2c_sum += width;
                tcnt_h2c++;
            }
            else
            {
                c2h_sum += width;
                tcnt_c2h++;
            }
        }

        // Averages are computed only when both groups are non-empty. Otherwise both stay 0, and
        // every low width later becomes H because the two distances are equal.
        if (tcnt_h2c != 0 && tcnt_c2h != 0)
        {
            h2c_av = h2c_sum / tcnt_h2c;
            c2h_av = c2h_sum / tcnt_c2h;
        }

        pt2262_cw_center = 0;

        // With at least four high widths, the centre is the shortest width if it is at least half
        // the fourth one, else the fourth. For example, 2,2,2,2,6,6 gives centre 2, so the 2s are
        // short and the 6s long. With fewer than four widths the centre is 0, and only zero-width
        // runs would count as short.
        if (highRuns.Count - 1 >= 3)
            if (highRuns[0] * 2 >= highRuns[3])
                pt2262_cw_center = highRuns[0];
            else
                pt2262_cw_center = highRuns[3];

        foreach (int width in highRuns)
        {
            if (width <= (pt2262_cw_center * 2))
            {
                l2c_sum += width;
                tcnt_l2c++;
            }
            else
            {
                c2l_sum += width;
                tcnt_c2l++;
            }
        }

        if (tcnt_l2c != 0 && tcnt_c2l != 0)
        {
            l2c_av = l2c_sum / tcnt_l2c;
            c2l_av = c2l_sum / tcnt_c2l;
        }

        for (l = 0; l < RunStarts.Length; l++)
        {
            if ((l + 1) < RunStarts.Length)
            {
                if (RunStarts[l + 1] != RunStarts[l])
                {
                    int width = RunStarts[l + 1] - RunStarts[l]; // Breite der Zeitscheibe

                    if (RunValues[l] == 0)
                    {
                        // A low width of 4 against averages 3 and 9 gives distances 1 and 5, so it
                        // becomes H.
                        if (System.Math.Abs(h2c_av - width) <= System.Math.Abs(c2h_av - width))
                            kinds.Add(PulseKind.H);
                        else
                            kinds.Add(PulseKind.C);
                    }
                    else
                    {
                        if (System.Math.Abs(l2c_av - width) <= System.Math.Abs(c2l_av - width))
                            kinds.Add(PulseKind.CW);
                        else
                            kinds.Add(PulseKind.LW);
                    }
                }
            }
        }

        return kinds.ToArray();
    }

    /// <summary>
    /// Needs the runs built by FillShortGaps or TrimTo. It reads the pulse kinds in groups of four:
    /// CW C CW C gives 0, LW H LW H gives 1, and CW C LW H gives 2. An unknown group, or a group
    /// arriving after twelve symbols, stops decoding. An end marker is then appended, and the
    /// symbols are mapped to run positions and to address, data and status labels.
    /// </summary>
    public bool Decode()
    {
        // decodiert aus den Pulsarten die Symbole des Telegramms und deren Textdarstellung
        int x;
        PulseKind[] cw_array = null;
        int size;

        List<byte> symbols = new List<byte>();     // die decodierten Symbole
        List<string> labels = new List<string>();  // Textdarstellung
        List<uint> labelPositions = new List<uint>();
        List<uint> positions = new List<uint>();

        bool valid = true;
        string text;
        string address, data;
        byte symbol;
        ushort position = 0;
        ushort bitoffset = 2;
        int dataPosition;
        byte runValue = 0;
        ResultCode result;

        cw_array = Classify();
        size = cw_array.Length;

        // The non-short-circuit & still ends the loop once valid is false. A final group with
        // fewer than four kinds is ignored.
        for (x = 0; x < size & valid; x += 4)
        {
            if ((x + 3) < size)
            {
                // Allows at most twelve symbols, checked before each is added.
                if (symbols.Count <= 11)
                {
                    if (cw_array[x] == PulseKind.CW && cw_array[x + 1] == PulseKind.C && cw_array[x + 2] == PulseKind.CW && cw_array[x + 3] == PulseKind.C)
                    {
                        symbols.Add(0);
                    }
                    else if (cw_array[x] == PulseKind.LW && cw_array[x + 1] == PulseKind.H && cw_array[x + 2] == PulseKind.LW && cw_array[x + 3] == PulseKind.H)
                    {
                        symbols.Add(1);
                    }
                    else if (cw_array[x] == PulseKind.CW && cw_array[x + 1] == PulseKind.C && cw_array[x + 2] == PulseKind.LW && cw_array[x + 3] == PulseKind.H)
                    {
                        symbols.Add(2); // floating
                    }
                    else
                    {
                        valid = false; // unbekanntes Muster
                    }
                }
                else
                {
                    valid = false; // zu viele Symbole
                }
            }
        }

        // 254 is appended only when the whole sequence decoded, holds exactly 49 kinds (twelve
        // groups plus one) and ends in CW. Otherwise the marker is 255, placed right after the
        // last good symbol.
        if (!valid)
        {
            symbols.Add(255);
        }
        else if (cw_array[size - 1] == PulseKind.CW && size == 49)
        {
            symbols.Add(254); // Sync gefunden
        }
        else
        {
            symbols.Add(255);
        }

        Symbols = symbols.ToArray();

        // Bitoffsets der Symbole bestimmen
        for (int i = 0; i < GetSymbolCount(); i++)
        {
            // Symbol k takes the start of run entry 2 + 8k, since four pulses span about eight
            // entries. Entries past the run count fall back to the last run's start.
            if (bitoffset <= GetRunCount())
            {
                GetRunInfo(bitoffset, out position, out runValue);
                bitoffset += 8;
            }
            else
            {
                GetRunInfo((ushort)(GetRunCount() - 1), out position, out runValue);
            }

            positions.Add((uint)position);
        }

        Positions = positions.ToArray();

        // Textdarstellung der Symbole
        text = string.Empty;
        dataPosition = 0;

        // The address and data texts start from fixed table strings, and the symbol texts are
        // appended to them.
        address = StringTable.Lookup(1231863948);
        data = StringTable.Lookup(1231864060);

        for (x = 0; x < GetSymbolCount(); x++)
        {
            symbol = GetSymbol(x);
            position = (ushort)GetPosition(x);

            // Floating symbols get a table text, and all other symbols are shown as their number.
            if (symbol == 2)
            {
                text = StringTable.Lookup(1231864033);
            }
            else
            {
                text = symbol.ToString();
            }

            // Symbols 0 to 7 build the address and 8 to 11 the data. A 255 in either range adds
            // its own "FAIL" label at that symbol's position and resets that text to "FAIL".
            if (x < 8)
            {
                if (symbol == 255)
                {
                    result = ResultCode.FAIL;
                    address = result.ToString();
                    labels.Add(address);
                    labelPositions.Add((uint)position);
                }
                else
                {
                    address += text;
                }
            }
            else if (x >= 8 && x < 12)
            {
                if (x == 8)
                {
                    dataPosition = position;
                }

                if (symbol == 255)
                {
                    result = ResultCode.FAIL;
                    data = result.ToString();
                    labels.Add(data);
                    labelPositions.Add((uint)position);
                }
                else
                {
                    data += text;
                }
            }

            // The address label is added only once symbol 7 exists, at position 0. A telegram that
            // fails earlier therefore has no address label.
            if (x == 7)
            {
                labels.Add(address);
                labelPositions.Add(0);
            }

            if (x == 11)
            {
                labels.Add(data);
                labelPositions.Add((uint)dataPosition);
            }

            // Symbol 12 is the end marker, labelled "Success", "FAIL" or its number. A complete
            // telegram thus gives three labels: address, data and status.
            if (x == 12)
            {
                if (symbol == 254)
                {
                    result = ResultCode.Success;
                    text = result.ToString();
                }
                else if (symbol == 255)
                {
                    result = ResultCode.FAIL;
                    text = result.ToString();
                }
                else
                {
                    text = symbol.ToString();
                }

                labels.Add(text);
                labelPositions.Add((uint)position);
            }
        }

        Labels = labels.ToArray();
        LabelPositions = labelPositions.ToArray();

        return valid;
    }

    /// <summary>
    /// Reads pulse kinds in pairs after the first kind: C CW gives 0 and H LW gives 1. The status
    /// marker goes at index 0, not at the end as in Decode. Only Symbols is replaced; Positions and
    /// Labels are left as they were.
    /// </summary>
    public byte[] DecodeSimple()
    {
        // einfache Decodierung in Paaren von Pulsen

        List<byte> result = new List<byte>();
        int b;
        PulseKind[] act;
        bool failed = false;

        // Pairs follow the sync pulse at 0.
        b = 1;

        int count;

        act = Classify();

        count = act.Length;

        // 254 requires the first kind to be CW and exactly 25 kinds, meaning one plus twelve
        // pairs. An empty classification leaves the result empty.
        if (count > 0)
        {
            if (act[0] == PulseKind.CW && count == 25)
            {
                result.Add(254);
            }
            else
            {
                result.Add(255); // FAIL
            }
        }

        while (b < count && !failed)
        {
            // A final unpaired kind is skipped. Because result.Count includes the marker, at most
            // twelve symbols are added.
            if ((b + 1) < count)
            {
                // The sync marker and up to 12 symbols.
                if (result.Count <= 12)
                {
                    if (act[b] == PulseKind.C && act[b + 1] == PulseKind.CW)
                    {
                        result.Add(0);
                    }
                    else if (act[b] == PulseKind.H && act[b + 1] == PulseKind.LW)
                    {
                        result.Add(1);
                    }
                    else
                    {
                        failed = true;
                        // Any bad pair changes the marker to 255 and ends the loop, keeping the
                        // symbols found so far.
                        result[0] = 255;
                    }
                }
                else
                {
                    failed = true;
                    result[0] = 255;
                }
            }

            b = b + 2;
        }

        Symbols = result.ToArray();

        return Symbols;
    }

    /// <summary>
    /// Clears the runs, then narrows the range to the first and last high sample within it, keeping
    /// one low sample on each side where one exists. Finally it copies that range into a new Bits
    /// and rebuilds the runs.
    /// </summary>
    public void TrimTo(ushort start, ushort end)
    {
        // schneidet ein Signal vorn & hinten ab, z.B. (0000100110010011000000000) --> (010011001001100)

        RunStarts = null;
        RunValues = null;

        byte[] previous = Bits;

        // An end past the signal is clamped to the last sample.
        if (end > Bits.Length - 1)
        {
            end = (ushort)(Bits.Length - 1);
        }

        // For example, with Bits 0,0,1,1,0,0 and range 0..10, end becomes 5, start moves to 2 and
        // end back to 3. Widening gives 1..4, so the result is 0,1,1,0. An all-zero range shrinks
        // to a single index before widening.
        while (start < end && Bits[start] == 0)
        {
            start++;
        }

        while (end > start && Bits[end] == 0)
        {
            end--;
        }

        if (start > 0)
            start--;

        if (end < (ushort)(Bits.Length - 1))
            end++;

        // bitCount follows the new length, so Save and later reads see the trimmed signal.
        bitCount = (ushort)(end - start + 1);

        Bits = new byte[bitCount];
        System.Array.Copy(previous, start, Bits, 0, bitCount);

        // Läufe neu bilden
        FillShortGaps();
    }

    /// <summary>
    /// Load accepts a file only if its first line contains this text.
    /// </summary>
    internal static string GetFileHeader()
    {
        return StringTable.Lookup(1231864041);
    }

    /// <summary>
    /// Needs bitCount above zero and built runs, otherwise it returns false without touching the
    /// file. Any exception is reported to the shared log and gives false. filePath is set before
    /// the file is opened, so it holds the path even when writing fails.
    /// </summary>
    public bool Save(string path, char separator)
    {
        // sichert das Signal in einer Datei
        StreamWriter writer;
        bool success = true;
        ushort index;

        if (bitCount <= 0 || RunValues == null || RunStarts == null)
        {
            success = false;
            return success;
        }

        try
        {
            if (GetChip() == RecordEncoding.EXTERNAL)
            {
                path = Path.Combine(Environment.GetEnvironmentVariable(StringTable.Lookup(1231858118)), path);
            }

            filePath = path;
            writer = new StreamWriter(path, false);
            using (writer)
            {
                writer.WriteLine(GetFileHeader());

                // The metadata lines use the invariant culture, so the numbers keep a point as
                // decimal separator whatever the local settings.
                if (GetChip() != RecordEncoding.EXTERNAL)
                {
                    writer.WriteLine(StringTable.Lookup(1231879257) + GetCreatedAt().ToShortDateString());
                    writer.WriteLine(StringTable.Lookup(1231864080) + GetCreatedAt().ToString(StringTable.Lookup(1231841551)));
                    writer.WriteLine(StringTable.Lookup(1231864069) + period.ToString(StringTable.Lookup(1231841297), System.Globalization.CultureInfo.InvariantCulture));
                    writer.WriteLine(StringTable.Lookup(1231864178) + frequency.ToString());
                    writer.WriteLine(StringTable.Lookup(1231864174) + scale.ToString(StringTable.Lookup(1231841297), System.Globalization.CultureInfo.InvariantCulture));
                    writer.WriteLine(StringTable.Lookup(1231864159) + gain.ToString(StringTable.Lookup(1231841293), System.Globalization.CultureInfo.InvariantCulture));
                    writer.WriteLine(StringTable.Lookup(1231864246));
                }

                // je Lauf: Startposition + Trennzeichen + Wert
                for (index = 0; index < RunValues.Length; index = (ushort)(index + 2))
                {
                    // Even entries hold each run's value at its recorded start. For example,
                    // RunValues 1,1,0,0,0 with RunStarts 0,1,1,3,3 are written as 0,1 then 1,0
                    // then 3,0, joined by the separator.
                    byte value = RunValues[index];
                    ushort start = RunStarts[index];
                    writer.WriteLine(start.ToString() + separator.ToString() + value.ToString());
                }
            }
        }
        catch (Exception ex)
        {
            Record.log.ReportError(ex.Message.ToString());
            success = false;
        }

        return success;
    }

    /// <summary>
    /// Reads four lines: the header, a fixed second line, symbols with their positions, and labels
    /// with their positions. An empty or missing line sets ok to false, which skips every later
    /// step. Arrays already assigned by earlier steps are kept. Bits and the runs are not touched.
    /// </summary>
    public bool Load(string path)
    {
        // lädt die decodierten Daten aus einer Datei
        bool ok = true;
        string line;
        StreamReader reader;

        List<uint> positions = new List<uint>();
        List<byte> symbols = new List<byte>();

        List<uint> labelPositions = new List<uint>();
        List<string> labels = new List<string>();

        int m;
        string[] symbolParts;
        string[] labelParts;

        int i;

        try
        {
            reader = new StreamReader(path);
            using (reader)
            {
                if (reader != null)
                {
                    line = reader.ReadLine();

                    ok = !string.IsNullOrEmpty(line);

                    if (ok == true)
                    {
                        ok = line.Contains(GetFileHeader());

                        if (!ok)
                        {
                            Record.log.ReportError(StringTable.Lookup(1231864216) + line);
                        }
                    }
                    else
                    {
                        Record.log.ReportError(StringTable.Lookup(1231864274));
                    }

                    if (ok == true)
                    {
                        line = reader.ReadLine();
                        ok = !string.IsNullOrEmpty(line);
                    }
                    if (ok == true)
                    {
                        // A different second line is only reported; reading continues with ok
                        // still true.
                        if (line != StringTable.Lookup(1231830117))
                        {
                            Record.log.ReportError(StringTable.Lookup(1231864348));
                        }
                    }
                    else
                    {
                        Record.log.ReportError(StringTable.Lookup(1231864404));
                    }

                    if (ok == true)
                    {
                        line = reader.ReadLine();
                        ok = !string.IsNullOrEmpty(line);
                    }

                    if (ok == true)
                    {
                        symbolParts = line.Split(new char[] { '\t' });

                        for (i = 0; i < symbolParts.Length; i++)
                        {
                            // Parts alternate between position and value: "0\t1\t8\t0" gives
                            // Positions 0,8 and Symbols 1,0. An odd part count leaves one more
                            // position than symbols.
                            if ((i % 2) == 0)
                                positions.Add(Convert.ToUInt32(symbolParts[i]));
                            else
                                symbols.Add(Convert.ToByte(symbolParts[i]));
                        }

                        Symbols = symbols.ToArray();
                        Positions = positions.ToArray();
                    }
                    else
                    {
                        Record.log.ReportError(StringTable.Lookup(1231864564));
                    }

                    if (ok == true)
                    {
                        line = reader.ReadLine();
                        ok = !string.IsNullOrEmpty(line);
                    }

                    if (ok == true)
                    {
                        labelParts = line.Split(new char[] { '\t' });

                        for (m = 0; m < labelParts.Length; m++)
                        {
                            if ((m % 2) == 0)
                                labelPositions.Add(Convert.ToUInt32(labelParts[m]));
                            else
                                labels.Add(labelParts[m]);
                        }

                        Labels = labels.ToArray();
                        LabelPositions = labelPositions.ToArray();
                    }
                    else
                    {
                        Record.log.ReportError(StringTable.Lookup(1231864594));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Conversion and I/O errors end up here and return false after being reported.
            Record.log.ReportError(StringTable.Lookup(1231864765) + ex.Message.ToString());
            ok = false;
        }

        return ok;
    }
}
