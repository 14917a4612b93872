/*
 * Turns the byte stream from a serial port into messages on messageQueue and, while tracking,
 * steps a companion device through a measurement pass. ReaderLoop polls the port into a
 * CircularBuffer and looks at the buffer's leading prefix: text lines go to ParseAsciiResponses,
 * and binary frames go to ParseBinaryFrames and then ParseSpectrumFrame. Incomplete frames stay
 * buffered until a later pass completes them. A Command parsed from a text line sets the frequency
 * axis and amplitude offset of every later spectrum frame, and the parser state lives in
 * ReaderLoop's locals passed by ref. The isClosing flag, set and cleared by text lines and by the
 * tracking logic, decides whether a spectrum frame is queued as a sweep or becomes one step of a
 * tracking sweep. A table-driven CRC-16 and small accessors for session flags sit alongside.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Xml;


internal sealed partial class DeviceSession : IDisposable
{
    public enum ExpansionInfoKey
    {
        EXPANSION_TEMPERATURE,
        DATE,
        MAIN_SN,
        EXPANSION_FW_CAL,
        GENERATOR_EXPANSION_SN
    }

    public enum DspMode
    {
        DSP_AUTO,

        DSP_FILTER,

        DSP_FAST,

        DSP_NO_IMG
    }

    public enum ConnectionEvent
    {
        NEW_RES,

        MODULE_MAIN,

        MODULE_EXP,

        INPUT_STAGE,

        CONNECT,

        DISCONNECT,

        NEW_FREQ_SA,

        NEW_FREQ_ZS,

        NEW_FREQ_PM,

        NEW_FREQ_GEN,

        NEW_AMP,

        NEW_PW,

        SET_TRACKING_MODE,

        START_TRACKING,

        STOP_TRACKING
    }

    public enum MeasureResult
    {
        IDLE,

        OK,

        NO_ACCURATE,

        FAILED,

        WAITING
    }

    public enum Angle
    {
        UNKNOWN,

        ENABLED,

        DISABLED,

        NONE
    }

    /// <summary>
    /// Start values of the CRC-16: 0xFFFF for the handshake, 0 as in the XMODEM variant.
    /// </summary>
    public enum ChecksumSeed : ushort
    {
        Default = 0xFFFF,

        MODEM = 0
    }

    public struct SettingsSnapshot
    {
        public double Frequency;

        public double Level;

        public double Offset;

        public double Threshold;

        public ushort Sequence;

        public DspMode Dsp;

        public ChartMath.HoldMode Input;

        public ChartMath.ConnectionMode Lna;

        public float Stability;

        public double Timestamp;
    }

    /// <summary>
    /// Table-driven, most-significant-bit-first CRC-16 with generator 4129 (0x1021); the seed only
    /// changes the start value, so both seeds build the same table.
    /// </summary>
    public sealed class Crc16Calculator
    {
        private ushort InitialValue;

        private ushort[] Table;

        public Crc16Calculator(ChecksumSeed seed)
        {
            InitialValue = (ushort)seed;
            Table = new ushort[256];
            // Each entry is the CRC of one byte shifted into the top of a zero register: for index
            // 1, value starts at 256 and reaches 32768 on the eighth bit, and that single XOR
            // leaves Table[1] = 4129.
            for (int index = 0; index < Table.Length; index++)
            {
                ushort crc = 0;
                ushort value = (ushort)(index << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    // 32768 tests bit 15 of crc XOR the data bit, which decides whether the
                    // polynomial is folded in.
                    if (((crc ^ value) & 32768) != 0)
                    {
                        crc = (ushort)((crc << 1) ^ 4129);
                    }
                    else
                    {
                        crc <<= 1;
                    }

                    value <<= 1;
                }

                Table[index] = crc;
            }
        }

        public ushort ComputeChecksum(byte[] data)
        {
            // An empty array returns the seed unchanged.
            ushort crc = InitialValue;
            for (int i = 0; i < data.Length; i++)
            {
                // Shifts the register left one byte and XORs in the entry picked by its old high
                // byte XOR the next data byte; with seed MODEM and data {1}: index 0 ^ 1 = 1, so
                // crc = 0 ^ 4129 = 4129.
                crc = (ushort)((crc << 8) ^ Table[(crc >> 8) ^ (255 & data[i])]);
            }

            return crc;
        }

        public byte[] GetChecksumBytes(byte[] data)
        {
            // Byte order follows BitConverter, so on a little-endian host the low byte comes
            // first.
            return BitConverter.GetBytes(ComputeChecksum(data));
        }
    }

    /// <summary>
    /// Compares the start of the buffer byte by byte with text encoded as Latin-1 (code page
    /// 28591), which maps each char to one byte. A buffer shorter than the text gives false, and an
    /// empty text gives true.
    /// </summary>
    internal bool StartsWithAscii(Buffer2<byte> buffer, string text)
	{
		byte[] bytes = Encoding.GetEncoding(28591).GetBytes(text);
		if (buffer.GetLength() < bytes.Length)
		{
			return false;
		}

		for (int i = 0; i < bytes.Length; i++)
		{
			if (buffer[i] != bytes[i])
			{
				return false;
			}
		}

		return true;
	}

    /// <summary>
    /// Consumes complete lines while the buffer starts with the ASCII response prefix and a line
    /// ending lies past position 0, routing each line by its leading text. Returns true if at least
    /// one line was taken. The ref arguments are ReaderLoop's locals, so the command, input mode
    /// and low-signal counter carry over between calls.
    /// </summary>
    private bool ParseAsciiResponses(CircularBuffer buffer, ref Command lastCommand, ref ChartMath.ConnectionMode inputMode, ref int lowSignalCount)
    {
        bool result = false;
        int lineEnd;
        for (lineEnd = buffer.IndexOfLineEnding(-1); lineEnd > 0 && buffer.StartsWith(StringTable.Lookup(1231889204)); lineEnd = buffer.IndexOfLineEnding(-1))
        {
            // Takes the line without its ending; Skip(2) then drops the two-byte line ending, so
            // the next IndexOfLineEnding starts on the following line.
            Buffer2<byte> line = buffer.ReadSegment(lineEnd, false).ToBuffer();
            buffer.Skip(2);
            result = true;
            // Computed up front because the tracking-config line also passes through the command
            // branch below.
            bool isTrackingConfig = StartsWithAscii(line, StringTable.Lookup(1231844173));
            if (StartsWithAscii(line, StringTable.Lookup(1231885987)))
            {
                // Both devices are reset to code 0 only on the transition into tracking, companion
                // first, 100 ms apart; a repeated start line does not resend.
                if (!isClosing)
                {
                    companion.SendCode(0);
                    Thread.Sleep(100);
                    SendCode(0);
                }

                isClosing = true;
                lowSignalCount = 0;
                messageQueue.Enqueue(Encoding.GetEncoding(28591).GetString(line.ToArray()));
            }
            else if (StartsWithAscii(line, StringTable.Lookup(1231886076)))
            {
                isClosing = false;
                messageQueue.Enqueue(Encoding.GetEncoding(28591).GetString(line.ToArray()));
            }

            // This test does not depend on the if above, so any command-type line is parsed into a
            // Command. The prefix paired with line[4] != 77 is accepted only when its fifth byte
            // differs from 77.
            if (StartsWithAscii(line, StringTable.Lookup(1231844183)) || StartsWithAscii(line, StringTable.Lookup(1231844184)) || StartsWithAscii(line, StringTable.Lookup(1231844264)) || (StartsWithAscii(line, StringTable.Lookup(1231844286)) && line[4] != 77) || StartsWithAscii(line, StringTable.Lookup(1231844261)) || isTrackingConfig)
            {
                // Overrides the state set above: after a command line, tracking stays on only for
                // the tracking-config line and only while invertMode is off.
                isClosing = isTrackingConfig && !invertMode;
                if (echoReceive)
                {
                    messageQueue.Enqueue(StringTable.Lookup(1231883571) + lineEnd.ToString(StringTable.Lookup(1231894295)));
                }

                Command command = new Command();
                if (command.TryParse(line))
                {
                    // lastCommand supplies start, step, point count and amplitude offset for every
                    // later spectrum frame until the next command line.
                    lastCommand = new Command(command);
                    messageQueue.Enqueue(command);
                    // When the frame processor runs, gate is reconfigured under the same lock that
                    // guards TryFill in ParseSpectrumFrame. The point count is GetMaxIndex() + 1,
                    // so 111 gives 112.
                    if (frameProcessor.IsRunning())
                    {
                        try
                        {
                            Monitor.Enter(gate);
                            gate.Configure(lastCommand.StartFrequency, lastCommand.GetStepFrequency(), (ushort)(lastCommand.GetMaxIndex() + 1), accuracy);
                        }
                        finally
                        {
                            Monitor.Exit(gate);
                        }
                    }
                }
            }
            else if (StartsWithAscii(line, StringTable.Lookup(1231841926)))
            {
                ChartMath.ConnectionMode previousMode = inputMode;
                // Subtracting 48 turns the ASCII digit at index 2 into its value, so byte 50 gives
                // 2.
                byte value = Convert.ToByte(line[2] - 48);
                if (value < Convert.ToByte(ChartMath.ConnectionMode.Total_Inputs))
                {
                    inputMode = (ChartMath.ConnectionMode)value;
                    // On MODEL_2400_PLUS a 25 dB value is mapped down to LNA_12dB;
                    // ParseSpectrumFrame applies the same mapping.
                    if (inputMode == ChartMath.ConnectionMode.LNA_25dB && deviceModel == ChartMath.DeviceModel.MODEL_2400_PLUS)
                    {
                        inputMode = ChartMath.ConnectionMode.LNA_12dB;
                    }

                    // Only changes are published, so repeated status lines stay out of the queue.
                    if (inputMode != previousMode)
                    {
                        messageQueue.Enqueue(Encoding.GetEncoding(28591).GetString(line.ToArray()));
                    }
                }
                else
                {
                    // An out-of-range input number is reported with its raw value, and inputMode
                    // is left as it was.
                    messageQueue.Enqueue(StringTable.Lookup(1231886123) + value.ToString());
                }
            }
            else
            {
                // Any other line under the prefix is passed on as text.
                messageQueue.Enqueue(Encoding.GetEncoding(28591).GetString(line.ToArray()));
            }
        }

        return result;
    }

    /// <summary>
    /// Recognises fixed-layout binary frames after the binary prefix by the type byte at index 1
    /// and moves each complete frame to the queue as a string. Returning true means the header was
    /// claimed even if the frame is still incomplete. The bytes then stay buffered, and ReaderLoop
    /// skips the spectrum parser until more data arrives.
    /// </summary>
    private bool ParseBinaryFrames(CircularBuffer buffer, ref Command lastCommand, ref ChartMath.ConnectionMode inputMode)
	{
		bool result = false;
		if (buffer.StartsWith(StringTable.Lookup(1231825715)) && buffer.Count() > 2)
		{
			// Reads ahead without consuming: the same header bytes are read again below and taken
			// out only once the whole frame is present.
			Buffer2<byte> header = buffer.ReadSegment(3, true).ToBuffer();
			if (buffer.Count() > 4 && header[1] == 67)
			{
				result = true;
				ushort frameLength = 2;
				header = buffer.ReadSegment(5, true).ToBuffer();
				// Length is 2 plus a size chosen by header[2]. For 98 it is (header[4] + 1) * 16 +
				// 10, so header[4] = 3 gives 2 + 74 = 76. For 99 and 100 it is header[3] + 4
				// truncated to a byte, so header[3] = 252 wraps to 0. Any other value leaves 2,
				// which the check below treats as no frame.
				switch (header[2])
				{
				case 98:
					frameLength = (ushort)(frameLength + (ushort)((Convert.ToByte(header[4]) + 1) * 16 + 10));
					break;
				case 99:
				case 100:
					frameLength = (ushort)(frameLength + (byte)(Convert.ToByte(header[3]) + 4));
					break;
				}

				if (frameLength > 2 && buffer.Count() >= frameLength)
				{
					messageQueue.Enqueue(buffer.ReadString(frameLength, false));
				}
			}
			else if (TryExtractFrame(buffer, header, 16, '2', 16))
			{
				// Each TryExtractFrame call tests one more frame layout, and the first that
				// returns true ends the chain.
				result = true;
			}
			else if (TryExtractFrame(buffer, header, 16, '3', 16))
			{
				result = true;
			}
			else if (TryExtractFrame(buffer, header, 16, '^', 16))
			{
				result = true;
			}
			else if (TryExtractFrame(buffer, header, 6, '\u00F1', 4))
			{
				result = true;
			}
			else if (TryExtractFrame(buffer, header, 33, 'P', 33))
			{
				result = true;
			}
			else if (buffer.Count() > 3 && (header[1] == 113 || header[1] == 81))
			{
				// Type 113 carries a one-byte length and a 3-byte header. Type 81 adds header[3]
				// as the high byte of a little-endian 16-bit length and has a 4-byte header. The
				// total is header + data + 2, so type 81 with bytes 10 and 1 gives 266 + 4 + 2 =
				// 272.
				header = buffer.ReadSegment(4, true).ToBuffer();
				ushort dataLength = header[2];
				int headerLength = 3;
				if (header[1] == 81)
				{
					dataLength = (ushort)(dataLength + (ushort)(256 * header[3]));
					headerLength = 4;
				}

				ushort totalLength = (ushort)(headerLength + dataLength + 2);
				result = true;
				if (buffer.Count() >= totalLength)
				{
					messageQueue.Enqueue(buffer.ReadString(totalLength, false));
				}
			}
			else if (buffer.Count() > 1 && header[1] == 68)
			{
				result = true;
				// Fixed 1028-byte frame: the 1024 bytes after the first two get a prefix and are
				// tried as a Page, and they are sent as text when that parse fails.
				if (buffer.Count() >= 1028)
				{
					string text = StringTable.Lookup(1231883562) + buffer.ReadString(1028, false).Substring(2, 1024);
					Page page = new Page();
					if (page.TryParse(text))
					{
						messageQueue.Enqueue(page);
					}
					else
					{
						messageQueue.Enqueue(text);
					}
				}
			}
			else if (buffer.Count() > 100 && header[1] == 90)
			{
				// Claimed only once more than 100 bytes are buffered, then waits for the fixed 105
				// bytes.
				result = true;
				if (buffer.Count() >= 105)
				{
					messageQueue.Enqueue(buffer.ReadString(105, false));
				}
			}
			else if (buffer.Count() > 10 && header[1] == 82)
			{
				result = true;
				// The payload length is little-endian at header[2..3], so bytes 16 and 2 give 16 +
				// 512 = 528. The frame needs payload + 6 bytes; the 4-byte header is skipped, the
				// length is announced and then the payload is queued.
				header = buffer.ReadSegment(4, true).ToBuffer();
				int payloadLength = header[2] + header[3] * 256;
				if (buffer.Count() >= payloadLength + 6)
				{
					buffer.Skip(4);
					messageQueue.Enqueue(StringTable.Lookup(1231883539) + payloadLength.ToString());
					messageQueue.Enqueue(StringTable.Lookup(1231886257) + buffer.ReadString(payloadLength, false));
				}
			}
		}

		return result;
	}

    /// <summary>
    /// Handles spectrum frames of types 83, 115 and 122. Each has a header with a point count, that
    /// many data bytes, a two-byte line ending and, when busy2 is set, a 12-byte trailer. A
    /// complete frame becomes a Sweep that is either queued or, while isClosing is set, reduced to
    /// one amplitude per tracking step. An incomplete frame may still feed the running frame
    /// processor through gate. Returns true whenever the type byte matched.
    /// </summary>
    private bool ParseSpectrumFrame(CircularBuffer buffer, ref Command lastCommand, ref ChartMath.ConnectionMode inputMode, ref Sweep trackingSweep, Stopwatch parseTimer, Stopwatch resyncTimer, ref int lowSignalCount)
	{
		if (buffer.Count() <= 3)
		{
			return false;
		}

		bool result = false;
		Buffer2<byte> header = buffer.ReadSegment(4, true).ToBuffer();
		if (header != null && (header[1] == 83 || header[1] == 115 || header[1] == 122))
		{
			result = true;
			// Type 83 uses header[2] as is. Type 115 counts units of 16, with 0 meaning 256, so 7
			// gives 112 and 0 gives 4096. Type 122 reads a big-endian count from header[2..3] and
			// has a 4-byte header, so bytes 1 and 0 give 256.
			ushort pointCount = header[2];
			int headerLength = 3;
			if (header[1] == 115)
			{
				if (pointCount == 0)
				{
					pointCount = 256;
				}

				pointCount = (ushort)(pointCount * 16);
			}
			else if (header[1] == 122)
			{
				pointCount = (ushort)(pointCount * 256);
				pointCount = (ushort)(pointCount + header[3]);
				headerLength++;
			}

			if (echoReceive && debugLevel == 0)
			{
				messageQueue.Enqueue(StringTable.Lookup(1231883528) + pointCount.ToString(StringTable.Lookup(1231894323)) + StringTable.Lookup(1231825129) + buffer.Count().ToString(StringTable.Lookup(1231894323)));
			}

			// The line ending must start exactly at frameEnd; isComplete only says that enough
			// bytes are buffered for it.
			int frameEnd = headerLength + pointCount;
			bool isComplete = buffer.Count() >= frameEnd + 2;
			bool hasLineEnding = isComplete && buffer.HasLineEndingAt(frameEnd);
			bool isReady = false;
			if (hasLineEnding)
			{
				// With busy2 set, the 12-byte trailer must also be buffered before decoding,
				// matching SetHasTrailer below.
				isReady = !busy2 || buffer.Count() >= frameEnd + 2 + 12;
			}

			bool resynced = false;
			// A missing or misplaced line ending triggers at most one TryReadFrame resync every
			// 100 ms. A successful resync keeps the misplaced-line and partial-fill branches from
			// acting on the same bytes.
			if (!isComplete || (isComplete && !hasLineEnding))
			{
				if (resyncTimer.ElapsedMilliseconds > 100)
				{
					resyncTimer.Restart();
					if (buffer.TryReadFrame(pointCount, true, headerLength))
					{
						resynced = true;
						if (echoReceive)
						{
							messageQueue.Enqueue(StringTable.Lookup(1231883623));
						}
					}
				}
			}

			if (echoReceive && debugLevel == 0)
			{
				messageQueue.Enqueue(StringTable.Lookup(1231883603) + hasLineEnding.ToString() + StringTable.Lookup(1231883596) + isComplete.ToString());
			}

			if (hasLineEnding)
			{
				if (isReady)
				{
					if (pointCount <= 65535)
					{
						int dataLength = headerLength + pointCount;
						SegmentPair data;
						// With false, TryReadSegments takes header and data out of the buffer and
						// returns the data as two segments, and Skip(2) then drops the line
						// ending. Without a prior command line there is no frequency axis, so the
						// frame stays in place.
						if (lastCommand != null && buffer.TryReadSegments(out data, dataLength, headerLength, false))
						{
							buffer.Skip(2);
							// The sweep length follows the command, so GetMaxIndex() 111 gives 112
							// points; while tracking, the frame's own point count is used instead.
							ushort sweepPoints = (ushort)(lastCommand.GetMaxIndex() + 1);
							if (isClosing)
							{
								sweepPoints = pointCount;
							}

							// accuracy shifts the start frequency, and the result is clamped at 0.
							double startFrequency = lastCommand.StartFrequency + accuracy;
							if (startFrequency < 0.0)
							{
								startFrequency = 0.0;
							}

							Sweep sweep = new Sweep(startFrequency, lastCommand.GetStepFrequency(), sweepPoints);
							int gainStep = 0;
							// Normalises the mode for the model in both directions. Because
							// inputMode is passed by ref, ReaderLoop keeps the corrected value.
							if (inputMode == ChartMath.ConnectionMode.LNA_25dB && deviceModel == ChartMath.DeviceModel.MODEL_2400_PLUS)
							{
								inputMode = ChartMath.ConnectionMode.LNA_12dB;
							}
							else if (inputMode == ChartMath.ConnectionMode.LNA_12dB && deviceModel != ChartMath.DeviceModel.MODEL_2400_PLUS)
							{
								inputMode = ChartMath.ConnectionMode.LNA_25dB;
							}

							// gainStep is added to the amplitude offset only for a non-zero input
							// mode with the active flag set, and never for the Wsub3G base or
							// MODEL_2400_PLUS.
							if ((int)inputMode != 0 && GetActiveFlag() && !IsWsub3GBase() && deviceModel != ChartMath.DeviceModel.MODEL_2400_PLUS)
							{
								gainStep = Convert.ToInt32(GetGainStep(inputMode));
							}

							string errorText = string.Empty;
							if (busy2)
							{
								sweep.SetHasTrailer(true);
							}

							if (sweep.TryLoad(data.GetFirstSegment(), data.GetSecondSegment(), lastCommand.AmplitudeOffset + gainStep, out errorText, autoReconnect, isPaused, inputMode))
							{
								if (!string.IsNullOrEmpty(errorText))
								{
									messageQueue.Enqueue(errorText);
								}

								// A sweep with neither valid amplitude nor valid frequency is
								// reported but still used.
								if (!sweep.HasValidAmplitude() && !sweep.HasValidFrequency())
								{
									messageQueue.Enqueue(StringTable.Lookup(1231883706));
								}

								// Restarting parseTimer here also holds off the partial-fill
								// branch for the next 80 ms.
								OnSweepReceived();
								parseTimer.Restart();
								if (!isClosing)
								{
									if (echoReceive)
									{
										messageQueue.Enqueue(sweep.ToDebugString());
									}

									// Outside tracking, sweeps of five points or fewer are not
									// queued.
									if (sweepPoints > 5)
									{
										messageQueue.Enqueue(sweep);
									}
								}
								else
								{
									// sequenceEnd is the step index within the current pass. At
									// step 0 a fresh tracking sweep spans the companion's limits,
									// with the lower limit shifted by GetCalibrationOffset2 and
									// one value per step (point count + 1).
									if (sequenceEnd == 0)
									{
										trackingSweep = new Sweep(companion.GetLowerLimit2() + GetCalibrationOffset2(), companion.GetUpperLimit2(), (ushort)(companion.GetPointCount() + 1));
									}

									// For three-point probes, a peak that is not at the centre is
									// reported together with the step index.
									if (sweep.GetPointCount() == 3 && (sweep.GetAmplitude(0) > sweep.GetAmplitude(1) || sweep.GetAmplitude(2) > sweep.GetAmplitude(1)))
									{
										messageQueue.Enqueue(StringTable.Lookup(1231883649) + sequenceEnd.ToString() + StringTable.Lookup(1231844782) + sweep.ToDebugString());
									}

									float amplitude = (float)sweep.GetAmplitude(sweep.GetCenterIndex());
									trackingSweep.SetValue(sequenceEnd, amplitude);
									// The step advances unless reading and writing are both on and
									// the centre level is at or below -80 + gainOffset + gainStep;
									// a low reading repeats the same step.
									if (!isReading || amplitude > -80.0 + gainOffset + gainStep || !isWriting)
									{
										sequenceEnd++;
									}
									else
									{
										lowSignalCount++;
										// When more than a fifth of the steps read low, tracking
										// ends and the partial sweep is published; with 100 steps
										// the 21st low reading stops it.
										if (isReading && lowSignalCount > (ushort)(companion.GetPointCount() + 1) / 5)
										{
											companion.StopTracking();
											isClosing = false;
											messageQueue.Enqueue(StringTable.Lookup(1231883775));
											messageQueue.Enqueue(trackingSweep);
										}
									}

									if (isClosing)
									{
										ushort stepCount = (ushort)(companion.GetPointCount() + 1);
										// While steps remain, the companion and then this device
										// get the next step code 20 ms apart; with isWriting off,
										// tracking stops instead.
										if (sequenceEnd < stepCount)
										{
											if (isWriting)
											{
												companion.SendCode(sequenceEnd);
												Thread.Sleep(20);
												SendCode(sequenceEnd);
											}
											else
											{
												companion.StopTracking();
												isClosing = false;
											}
										}
										else
										{
											// A finished pass is counted in sequenceNumber and
											// published, and the step index resets. Tracking ends
											// when writing is off, when reading and the count
											// exceeds maxRetries, or when not reading with a
											// non-zero maxRetries the count reaches. With
											// maxRetries 3 that is after pass 4 when reading and
											// after pass 3 otherwise. Otherwise a new pass starts
											// at code 0, with 50 ms between the two sends.
											sequenceNumber++;
											messageQueue.Enqueue(trackingSweep);
											sequenceEnd = 0;
											if (isReading && sequenceNumber > maxRetries || (!isWriting || (!isReading && maxRetries != 0 && sequenceNumber >= maxRetries)))
											{
												companion.StopTracking();
												isClosing = false;
											}
											else
											{
												companion.SendCode(0);
												Thread.Sleep(50);
												SendCode(0);
											}
										}
									}
								}
							}
							else
							{
								messageQueue.Enqueue(StringTable.Lookup(1231883809));
							}
						}
						else if (echoReceive)
						{
							messageQueue.Enqueue(StringTable.Lookup(1231883802));
						}
					}
					else
					{
						messageQueue.Enqueue(StringTable.Lookup(1231883856) + pointCount.ToString() + StringTable.Lookup(1231883958) + (GetUpdateInterval() + 1).ToString());
					}
				}
			}
			else if (isComplete && !resynced)
			{
				try
				{
					// The frame is fully buffered but its line ending lies elsewhere. The expected
					// and actual positions are reported, with a hex dump of the skipped bytes when
					// logging is on, and everything through the next line ending is dropped.
					int lineEnd = buffer.IndexOfLineEnding(frameEnd);
					if (lineEnd >= 0)
					{
						string text = StringTable.Lookup(1231883943) + (lineEnd + 2) + StringTable.Lookup(1231883905) + (frameEnd + 2) + StringTable.Lookup(1231829435);
						if (echoReceive)
						{
							string skipped = buffer.ReadString(lineEnd, true);
							text += FormatHexDump(skipped);
						}

						messageQueue.Enqueue(text);
						buffer.Skip(lineEnd + 2);
					}
				}
				catch (Exception ex)
				{
					// Failures here are reported as messages and the reader thread keeps running.
					messageQueue.Enqueue(StringTable.Lookup(1231884008) + Environment.NewLine + ex);
				}
			}
			else if (!resynced)
			{
				// Partial update while the frame is still arriving: at most every 80 ms, and only
				// with over 50 data bytes in, the bytes so far are filled into gate under its
				// lock. The true flag leaves them buffered for the full parse later.
				int available = buffer.Count() - headerLength;
				if (pointCount <= 65535 && available > 50 && parseTimer.ElapsedMilliseconds > 80L && lastCommand != null)
				{
					parseTimer.Restart();
					if (frameProcessor.IsRunning())
					{
						int partialGainStep = 0;
						if (inputMode == ChartMath.ConnectionMode.LNA_25dB && deviceModel == ChartMath.DeviceModel.MODEL_2400_PLUS)
						{
							inputMode = ChartMath.ConnectionMode.LNA_12dB;
						}
						else if (inputMode == ChartMath.ConnectionMode.LNA_12dB && deviceModel != ChartMath.DeviceModel.MODEL_2400_PLUS)
						{
							inputMode = ChartMath.ConnectionMode.LNA_25dB;
						}

						if ((int)inputMode != 0 && GetActiveFlag() && !IsWsub3GBase() && deviceModel != ChartMath.DeviceModel.MODEL_2400_PLUS)
						{
							partialGainStep = Convert.ToInt32(GetGainStep(inputMode));
						}

						SegmentPair partialData;
						if (lastCommand != null && buffer.Count() > 50 && buffer.TryReadSegments(out partialData, available + headerLength, headerLength, true))
						{
							try
							{
								Monitor.Enter(gate);
								string fillMessage = string.Empty;
								gate.TryFill(partialData.GetFirstSegment(), partialData.GetSecondSegment(), lastCommand.AmplitudeOffset + partialGainStep, out fillMessage, inputMode);
							}
							finally
							{
								Monitor.Exit(gate);
							}
						}
					}
				}
			}
		}

		return result;
	}

    /// <summary>
    /// Reader thread body: polls the port, appends to the circular buffer and dispatches by the
    /// leading prefix. The inner loop runs while connected and isPaused3 are set. While only
    /// connected is off, it rechecks every 500 ms, and it returns once isPaused3 is cleared. Parser
    /// state lives in locals passed by ref, so it lasts only as long as this loop.
    /// </summary>
    private void ReaderLoop()
    {
        // 153,600 bytes of capacity; the buffer is cleared once it holds more than 102,400, so
        // data the parsers never consume cannot fill it.
        CircularBuffer buffer = new CircularBuffer(153600);
        byte[] readBuffer = new byte[1024];
        Command lastCommand = null;
        ChartMath.ConnectionMode inputMode = ChartMath.ConnectionMode.Direct;
        Sweep trackingSweep = null;
        isClosing = false;
        int lowSignalCount = 0;
        Stopwatch readTimer = Stopwatch.StartNew();
        Stopwatch parseTimer = Stopwatch.StartNew();
        Stopwatch resyncTimer = Stopwatch.StartNew();
        while (isPaused3)
        {
            while (connected && isPaused3)
            {
                bool received = false;
                // readTimer restarts only when bytes arrive or a reconnect is announced. After
                // data, the next read waits over 5 ms, while an idle port is polled on every pass
                // with a 2 ms sleep.
                if (readTimer.ElapsedMilliseconds > 5L)
                {
                    try
                    {
                        // Reads under the serialPort monitor, so other code locking the same port
                        // object is held off meanwhile.
                        Monitor.Enter(serialPort);
                        if (serialPort.IsOpen)
                        {
                            int available = serialPort.BytesToRead;
                            if (available > 0)
                            {
                                readTimer.Restart();
                                // The chunk is capped by the buffer's free space and by the
                                // 1024-byte read array.
                                int toRead = Math.Min(available, buffer.FreeSpace());
                                if (toRead > readBuffer.Length)
                                {
                                    toRead = readBuffer.Length;
                                }

                                int read = serialPort.Read(readBuffer, 0, toRead);
                                if (read > 0)
                                {
                                    received = true;
                                    buffer.Write(readBuffer, read);
                                }
                            }
                        }
                        else if (connected && autoReconnect2)
                        {
                            // A closed port while still connected, with auto-reconnect on, drops
                            // partly received data and announces the reconnect.
                            buffer.Clear();
                            messageQueue.Enqueue(StringTable.Lookup(1231886989));
                            readTimer.Restart();
                        }
                    }
                    catch (IOException)
                    {
                    }
                    catch (TimeoutException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // IOException and TimeoutException are ignored. Other errors are reported
                        // in full while the port is open and by message only once it is closed,
                        // and with auto-reconnect on they also clear the buffer.
                        bool isOpen = serialPort.IsOpen;
                        string text = (isOpen ? ex.ToString() : StringTable.Lookup(1231884085) + ex.Message);
                        messageQueue.Enqueue(text);
                        if (autoReconnect2 && !isOpen)
                        {
                            buffer.Clear();
                            messageQueue.Enqueue(StringTable.Lookup(1231886989));
                            readTimer.Restart();
                        }
                    }
                    finally
                    {
                        Monitor.Exit(serialPort);
                    }

                    // isRefreshing discards everything buffered at the first successful read after
                    // it is set, including the bytes just read.
                    if (received && isRefreshing)
                    {
                        isRefreshing = false;
                        buffer.Clear();
                    }

                    if (buffer.Count() > 102400)
                    {
                        if (echoReceive)
                        {
                            messageQueue.Enqueue(StringTable.Lookup(1231884058) + buffer.Count().ToString() + StringTable.Lookup(1231829435));
                        }

                        buffer.Clear();
                    }

                    if (buffer.Count() > 0)
                    {
                        // ASCII responses are tried first, then binary frames with spectrum frames
                        // as the fallback, then plain lines.
                        if (buffer.StartsWith(StringTable.Lookup(1231889204)))
                        {
                            ParseAsciiResponses(buffer, ref lastCommand, ref inputMode, ref lowSignalCount);
                        }
                        else if (buffer.StartsWith(StringTable.Lookup(1231825715)))
                        {
                            if (!ParseBinaryFrames(buffer, ref lastCommand, ref inputMode) && !ParseSpectrumFrame(buffer, ref lastCommand, ref inputMode, ref trackingSweep, parseTimer, resyncTimer, ref lowSignalCount))
                            {
                                // When neither binary parser claims the data, the bytes before the
                                // next line ending are dropped and reported so the stream can
                                // resynchronise; with no line ending the bytes wait.
                                int lineEnd = buffer.IndexOfLineEnding(-1);
                                if (lineEnd >= 0)
                                {
                                    buffer.ReadString(lineEnd, false);
                                    messageQueue.Enqueue(StringTable.Lookup(1231884157) + lineEnd.ToString() + 1.ToString() + StringTable.Lookup(1231884101));
                                }
                            }
                        }
                        else
                        {
                            int lineEnd = buffer.IndexOfLineEnding(-1);
                            if (lineEnd >= 0)
                            {
                                // An empty line only drops its two-byte ending, and other lines go
                                // to the queue as text. Without a line ending nothing is consumed
                                // until more bytes come in.
                                if (lineEnd == 0)
                                {
                                    buffer.Skip(2);
                                }
                                else
                                {
                                    string text = buffer.ReadString(lineEnd, false);
                                    if (!string.IsNullOrEmpty(text))
                                    {
                                        messageQueue.Enqueue(text);
                                    }
                                }
                            }
                            else if (echoReceive)
                            {
                                messageQueue.Enqueue(StringTable.Lookup(1231884215) + lineEnd);
                            }
                        }
                    }

                    // A poll that brought nothing waits too, so an idle link does not keep a core busy.
                    if (!received)
                    {
                        Thread.Sleep(2);
                    }
                }
                else
                {
                    // Yields while the 5 ms gap after the last data runs.
                    Thread.Sleep(2);
                }
            }

            // Disconnected: rechecks every 500 ms.
            Thread.Sleep(500);
        }
    }

    public void SetStopRequested(bool value)
    {
        // Writes isWorkerRunning.
        isWorkerRunning = value;
    }

    public bool TakeReadyFlag()
    {
        // Read-and-clear of isStopRequested, so each time the flag is set it is reported to only
        // one caller.
        bool result = isStopRequested;
        isStopRequested = false;
        return result;
    }

    public bool GetAutoReconnect2()
    {
        return autoReconnect2;
    }

    public void SetAutoReconnect2(bool value)
    {
        autoReconnect2 = value;
    }

    public bool IsRunning()
    {
        return connected;
    }

    public string GetLastMessage()
    {
        // Reads lastMessage under deviceMutex, the same lock ClearLastMessage takes.
        deviceMutex.WaitOne();
        string result = lastMessage;
        deviceMutex.ReleaseMutex();
        return result;
    }

    public void ClearLastMessage()
    {
        deviceMutex.WaitOne();
        lastMessage = string.Empty;
        deviceMutex.ReleaseMutex();
    }

    public static void SetDebugEnabled(bool value)
    {
        // Static, so it applies to every session.
        debugEnabled = value;
    }

    public SerialPort GetPort()
    {
        return serialPort;
    }

    public bool IsTrackingActive()
    {
        // Backed by echoSend.
        return echoSend;
    }

    public void SetTrackingActive(bool value)
    {
        echoSend = value;
    }

    public bool IsLoggingEnabled()
    {
        // echoReceive gates the extra diagnostic messages the parsers above queue.
        return echoReceive;
    }

    public void SetLoggingEnabled(bool value)
    {
        echoReceive = value;
    }
}
