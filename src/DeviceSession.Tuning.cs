/*
 * Aligns the device's sweep peak to a target frequency by adjusting the attenuation2 code.
 * TuneAttenuation and TuneBaseIndex pass attenuation2 or baseIndex by reference to RunFineSearch.
 * SearchLowRange and SearchFullRange send one step sweep, then move the code by one per pass.
 * AlignLevel and AlignLevelWide first wait for the sweep width through WaitForLevel, then jump the
 * code by the offset divided by a step from TryReadSample. Offsets are in Hz: the peak position in
 * MHz times 10^6 minus the target in kHz times 1000. Each of the four searches ends in
 * ReportResult unless it returns FAILED early, and text reaches subscribers through the message,
 * error and state handlers.
 */
#define NOT_RFETABPRO
using System;
using System.Threading;

internal sealed partial class DeviceSession : IDisposable
{
    /// <summary>
    /// Logs one lookup entry, then hands attenuation2 by reference to RunFineSearch with the flag
    /// true, so whatever that search writes lands directly in the field; CalcOffset is filled by
    /// RunFineSearch.
    /// </summary>
    public MeasureResult TuneAttenuation(double f, int w, out double CalcOffset)
    {
        WriteLog(StringTable.Lookup(1231888028), true);
        return RunFineSearch(f, w, out CalcOffset, ref attenuation2, true);
    }
    /// <summary>
    /// Same path as TuneAttenuation, but passes baseIndex by reference with the flag false and
    /// writes no log line first.
    /// </summary>
    public MeasureResult TuneBaseIndex(double f, int w, out double CalcOffset)
    {
        return RunFineSearch(f, w, out CalcOffset, ref baseIndex, false);
    }
    /// <summary>
    /// Оптимизация центральной частоты.
    /// </summary>
    public MeasureResult SearchLowRange(int PointsValue, int w)
    {
        // Steps attenuation2 by one per pass against a fixed 540000 kHz target, after stopping
        // motion and sending one step sweep; w is the wait in seconds before each read, so w = 0
        // polls without pause.
        BeginMeasurement();
        string Prefix = StringTable.Lookup(1231889390) + PointsValue.ToString() + StringTable.Lookup(1231894051);
        PostMessage(StringTable.Lookup(1231889350) + Prefix);
        StopMotion();
        double evalue = 540.0 * 1000; // Частота в кГц
        int FPI = 32;
        int lastDirection = 0;
        bool isOptimized = false;

        // PointsValue / 2 is integer division in kHz; with PointsValue = 112 the span is 540000 ±
        // 56 kHz, giving f1 = 539.944 and f2 = 540.056 MHz after rounding to three decimals.
        double f1 = RoundToMilli((evalue - PointsValue / 2) / 1000.0);
        double f2 = RoundToMilli((evalue + PointsValue / 2) / 1000.0);
        WriteLog(Prefix + StringTable.Lookup(1231888100) + evalue.ToString() + StringTable.Lookup(1231894051), true);
        Thread.Sleep(1000);
        // The sweep is sent once before the loop; the passes below only read responses and
        // recompute the offset from currentPosition.
        SendStepSweep(f1, f2, -10, -120, 0, 500);

        // Each pass moves attenuation2 by one step toward the peak. FPI caps the pass count at 32.
        // lastDirection remembers the last direction (-1 down, +1 up, 0 none).
        do
        {
            Thread.Sleep(1000 * w);
            string OUTString;
            ReadResponse(true, out OUTString);
            // Passing null raises the state listeners held in onFault with no event arguments.
            OnStateChanged(null);
            // Offset in Hz: currentPosition is scaled by 10^6 and evalue (kHz) by 1000, so a
            // position of 540.0035 gives k = 3500.
            int k = Convert.ToInt32(currentPosition * 1000 * 1000 - (evalue * 1000)); // Offset calculation

            // An offset above 100000 Hz (100 kHz) aborts; this exit returns FAILED without calling
            // ReportResult.
            if (k > 100000)
            {
                string X = StringTable.Lookup(1231889352);
                WriteLog(X, false);
                PostError(X);
                return MeasureResult.FAILED;
            }
            // String Update
            string Prefix2 = StringTable.Lookup(1231887609);
            double val_k = k / 1000.0;
            Prefix = Prefix2 + val_k.ToString() + StringTable.Lookup(1231887573) + attenuation2.ToString(StringTable.Lookup(1231837187));
            WriteLog(Prefix + StringTable.Lookup(1231887555) + lastDirection.ToString() + StringTable.Lookup(1231887678) + FPI.ToString() + StringTable.Lookup(1231887647) + bottomLevel.ToString(), true);
            PostMessage(Prefix);

            // Within ±2000 Hz counts as aligned. Otherwise a negative offset lowers the code and a
            // positive one raises it; if the sign flips against lastDirection, the peak has been
            // stepped past, so the search stops as optimized at the current code.
            int increment = Math.Abs(k);
            if (increment <= 2000)
            {
                isOptimized = true;
                lastDirection = 0;
            }
            else
            {
                if (k < 0)
                {
                    if (lastDirection > 0)
                    {
                        isOptimized = true;
                    }
                    else
                    {
                        lastDirection = -1;
                        if (attenuation2 == 0)
                        {
                            // At the lower bound of 0 the code cannot move; FPI = 1 makes the
                            // FPI-- below end the loop after this pass with isOptimized still
                            // false.
                            FPI = 1;
                        }
                        else
                        {
                            attenuation2--;
                            NotifyChanged();
                        }
                    }
                }
                else
                {
                    if (lastDirection < 0)
                    {
                        isOptimized = true;
                    }
                    else
                    {
                        lastDirection = 1;
                        if (attenuation2 == 31)
                        {
                            // The upper bound in this search is 31; as at 0, forcing FPI to 1 ends
                            // the loop unaligned.
                            FPI = 1;
                        }
                        else
                        {
                            attenuation2++;
                            NotifyChanged();
                        }
                    }
                }
            }
            FPI--;
        } while (!isOptimized && FPI > 0);

        // Reports currentPosition as the found frequency; running out of passes without converging
        // yields NO_ACCURATE rather than FAILED.
        ReportResult(currentPosition, isOptimized ? MeasureResult.OK : MeasureResult.NO_ACCURATE);

        return isOptimized ? MeasureResult.OK : MeasureResult.NO_ACCURATE;

    }

    /// <summary>
    /// Автоматическая оптимизация центральной частоты.
    /// </summary>
    /// <returns>Результат выполнения функции.</returns>
    public MeasureResult AlignLevel()
    {
        // Narrow alignment with PointsValue fixed at 112 around 540000 kHz: it waits for the sweep
        // width, then makes at most two corrections, each moving attenuation2 by the rounded ratio
        // of offset to step, clamped to 0..31.
        MeasureResult result = MeasureResult.OK;
        int PointsValue = 112;
        int Y = 1000;
        WriteLog(StringTable.Lookup(1231888087), true);
        string Prefix = StringTable.Lookup(1231889390) + PointsValue.ToString() + StringTable.Lookup(1231894051);
        PostMessage(StringTable.Lookup(1231889350) + Prefix);
        StopMotion();
        double evalue = 540.0 * 1000; // Частота в кГц
        double f1 = RoundToMilli((evalue - PointsValue / 2) / 1000.0);
        double f2 = RoundToMilli((evalue + PointsValue / 2) / 1000.0);
        WriteLog(Prefix + StringTable.Lookup(1231887724) + evalue.ToString() + StringTable.Lookup(1231894051), true);
        Thread.Sleep(1000);
        // WaitForLevel resends the sweep and polls until the reported width matches f2 - f1 (0.112
        // here); a timeout returns FAILED.
        if (!WaitForLevel(f1, f2))
        {
            return MeasureResult.FAILED;
        }

        bool opt = false;

        // i counts the remaining corrections and also drives ReportProgress, which logs pass 1 for
        // i = 2 and pass 2 for i = 1.
        int i = 2;
        double frq_optimisation = 0;
        int k = 0;
        double max_shift = 5000;
        WriteLog(StringTable.Lookup(1231887708) + (max_shift / 1000).ToString(StringTable.Lookup(1231841297)), false);
        do
        {
            ReportProgress(i);
            // fixedStep is true, so Y comes back as 914; a read failure (timeout, peak too far or
            // too weak, exception) aborts with FAILED.
            if (!TryReadSample(evalue, PointsValue, attenuation2, out frq_optimisation, out k, out Y, false, true))
            {
                return MeasureResult.FAILED;
            }

            bool iscode255 = k > 0;
            // 5000 Hz tolerance. Example: k = 9140 with Y = 914 gives x = 10, so attenuation2
            // rises by 10, or is clamped to 31 with a log line if it would exceed that.
            if (Math.Abs(k) <= max_shift)
            {
                opt = true;
            }
            else
            {
                byte x = (byte)Math.Round((double)Math.Abs(k) / (double)Y);
                if (iscode255)
                {
                    if (attenuation2 + x > 31)
                    {
                        attenuation2 = (byte)31;
                        WriteLog(StringTable.Lookup(1231887931), true);
                    }
                    else
                    {
                        attenuation2 += x;
                    }
                }
                else if (attenuation2 - x < 0)
                {
                    attenuation2 = (byte)0;
                    WriteLog(StringTable.Lookup(1231887865), true);
                }
                else
                {
                    attenuation2 -= x;
                }
                NotifyChanged();
                Thread.Sleep(50);
                // Each correction uses up one pass; after the second correction the loop ends
                // without another read, so that run finishes as NO_ACCURATE.
                i -= 1;
            }
        } while (!opt && i > 0);
        // NO_ACCURATE when no read fell within tolerance; frq_optimisation then holds the last
        // peak frequency read.
        if (!opt || i == 0)
        {
            WriteLog(StringTable.Lookup(1231888061), true);
            result = MeasureResult.NO_ACCURATE;
        }
        ReportResult(frq_optimisation, result);
        return result;
    }

    public MeasureResult SearchFullRange(int PointsValue, int w)
    {
        // Works like SearchLowRange, but starts motion, targets GetTargetFrequency, allows up to
        // 127 one-step passes with the code bounded by 0 and 127, and posts no per-pass message.
        BeginMeasurement();
        WriteLog(StringTable.Lookup(1231888186), true);
        string Prefix = StringTable.Lookup(1231889390) + PointsValue.ToString() + StringTable.Lookup(1231894051);
        PostMessage(StringTable.Lookup(1231889350) + Prefix);
        StartMotion();
        int FPI = 127;
        int lastDirection = 0;
        bool isOptimized = false;
        MeasureResult result;

        // 560000 kHz, or 525000 kHz on firmware 3.33 or later.
        double evalue = GetTargetFrequency();
        double f1 = RoundToMilli((evalue - PointsValue / 2) / 1000.0);
        double f2 = RoundToMilli((evalue + PointsValue / 2) / 1000.0);
        WriteLog(Prefix + StringTable.Lookup(1231888100) + evalue.ToString() + StringTable.Lookup(1231894051), true);
        Thread.Sleep(1000);
        SendStepSweep(f1, f2, -10, -120, 0, 500);

        do
        {
            Thread.Sleep(1000 * w);
            string OUTString;
            ReadResponse(true, out OUTString);
            OnStateChanged(null);
            int k = Convert.ToInt32(currentPosition * 1000 * 1000 - (evalue * 1000));

            if (k > 100000)
            {
                string X = StringTable.Lookup(1231889352);
                WriteLog(X, false);
                PostError(X);
                return MeasureResult.FAILED;
            }
            string Prefix2 = StringTable.Lookup(1231887609);
            double val_k = k / 1000.0;
            Prefix = Prefix2 + val_k.ToString() + StringTable.Lookup(1231887573) + attenuation2.ToString(StringTable.Lookup(1231837187));
            WriteLog(Prefix + StringTable.Lookup(1231887555) + lastDirection.ToString() + StringTable.Lookup(1231887678) + FPI.ToString() + StringTable.Lookup(1231887647) + bottomLevel.ToString(), true);

            if (Math.Abs(k) <= 2000)
            {
                isOptimized = true;
                lastDirection = 0;
            }
            else if (k < 0)
            {
                if (lastDirection > 0)
                {
                    isOptimized = true;
                }
                else
                {
                    lastDirection = -1;
                    if (attenuation2 == 0)
                    {
                        FPI = 1;
                    }
                    else
                    {
                        attenuation2--;
                        NotifyChanged();
                    }
                }
            }
            else if (lastDirection < 0)
            {
                isOptimized = true;
            }
            else
            {
                lastDirection = 1;
                // At 127, FPI is forced to 1 so the loop ends after this pass.
                if (attenuation2 == 127)
                {
                    FPI = 1;
                }
                else
                {
                    attenuation2++;
                    NotifyChanged();
                }
            }
            FPI--;
        } while (!isOptimized && FPI > 0);

        // A final code of 0 or 127 is reported as FAILED even if the offset converged, because
        // CheckLimitReached treats either bound as a limit hit.
        if (!CheckLimitReached(attenuation2, true))
        {
            result = MeasureResult.FAILED;
        }
        else
        {
            result = isOptimized ? MeasureResult.OK : MeasureResult.NO_ACCURATE;
        }
        ReportResult(currentPosition, result);
        return result;
    }

    /// <summary>
    /// Автоматическая оптимизация центральной частоты.
    /// </summary>
    public MeasureResult AlignLevelWide(int PointsValue)
    {
        // Uses the same correction scheme as AlignLevel, with a caller-chosen PointsValue, motion
        // started, GetTargetFrequency as target, a tolerance derived from bandwidth, steps from
        // the offset tables, and a 0..127 range.
        MeasureResult result = MeasureResult.OK;
        WriteLog(StringTable.Lookup(1231888130), true);
        string Prefix = StringTable.Lookup(1231889390) + PointsValue.ToString() + StringTable.Lookup(1231894051);
        PostMessage(StringTable.Lookup(1231889350) + Prefix);
        StartMotion();
        double evalue = GetTargetFrequency();
        double f1 = RoundToMilli((evalue - PointsValue / 2) / 1000.0);
        double f2 = RoundToMilli((evalue + PointsValue / 2) / 1000.0);
        WriteLog(Prefix + StringTable.Lookup(1231887724) + evalue.ToString() + StringTable.Lookup(1231894051), true);
        Thread.Sleep(1000);
        if (!WaitForLevel(f1, f2))
        {
            return MeasureResult.FAILED;
        }

        bool gotOptimizedFrq = false;

        int Y = 1000;
        int i = 2;
        double frq_optimisation = 0;
        int k = 0;
        // Tolerance in Hz is bandwidth times 2·10^6; a bandwidth of 0.01 gives 20000 Hz.
        double max_shift = bandwidth * 1000 * 1000 * 2;
        WriteLog(StringTable.Lookup(1231887708) + (max_shift / 1000).ToString(StringTable.Lookup(1231841297)), false);
        do
        {
            ReportProgress(i);
            // wide and fixedStep are both false, so Y comes from LookupCodeMid when PointsValue is
            // 300 and from LookupCodeNarrow otherwise.
            if (!TryReadSample(evalue, PointsValue, attenuation2, out frq_optimisation, out k, out Y, false, false))
            {
                return MeasureResult.FAILED;
            }

            bool iscode255 = k > 0;
            if (Math.Abs(k) <= max_shift)
            {
                gotOptimizedFrq = true;
            }
            else
            {
                byte x = (byte)Math.Round((double)Math.Abs(k) / (double)Y);
                if (iscode255)
                {
                    if (attenuation2 + x > 127)
                    {
                        attenuation2 = (byte)127;
                        WriteLog(StringTable.Lookup(1231887931), true);
                    }
                    else
                    {
                        attenuation2 += x;
                    }
                }
                else if (attenuation2 - x < 0)
                {
                    attenuation2 = (byte)0;
                    WriteLog(StringTable.Lookup(1231887865), true);
                }
                else
                {
                    attenuation2 -= x;
                }
                NotifyChanged();
                Thread.Sleep(50);
                i--;
            }
        } while (!gotOptimizedFrq && i > 0);
        // The limit check comes before the accuracy check, so landing on 0 or 127 outranks
        // NO_ACCURATE and yields FAILED.
        if (!CheckLimitReached(attenuation2, true))
        {
            result = MeasureResult.FAILED;
        }
        else if (!gotOptimizedFrq || i == 0)
        {
            WriteLog(StringTable.Lookup(1231888061), true);
            result = MeasureResult.NO_ACCURATE;
        }
        ReportResult(frq_optimisation, result);
        return result;
    }

    private void ReportProgress(int cicle)
    {
        // Converts the remaining-pass count into a 1-based pass number: cicle 2 logs 1, cicle 1
        // logs 2.
        WriteLog(StringTable.Lookup(1231888234) + (2 - cicle + 1).ToString(), true);
    }

    /// <summary>
    /// Writes the result of the search to the log file.
    /// </summary>
    /// <param name="frqCode">Found frequency.</param>
    /// <param name="res">Result.</param>
    private void ReportResult(double frqCode, MeasureResult res)
    {
        // Formats baseIndex and attenuation2 with one shared lookup format and frqCode with
        // another, so all four searches log their outcome in the same layout.
        string Suffix = StringTable.Lookup(1231888194) + res.ToString() + StringTable.Lookup(1231888288) + baseIndex.ToString(StringTable.Lookup(1231837187)) + StringTable.Lookup(1231888275)
                        + attenuation2.ToString(StringTable.Lookup(1231837187)) + StringTable.Lookup(1231887724) + frqCode.ToString(StringTable.Lookup(1231841297)) + StringTable.Lookup(1231841971);
        WriteLog(Suffix, true);
    }

    private void BeginMeasurement()
    {
        WriteLog(StringTable.Lookup(1231888281), true);
    }

    private double GetTargetFrequency()
    {
        double evalue = 560.0 * 1000;
        // Firmware 3.33 or later selects the lower target.
        if (IsFirmwareAtLeast(3.33))
        {
            evalue = 525.0 * 1000;
        }
        return evalue;
    }

    private bool TryReadSample(double frequency, int points, byte code, out double peakFrequency, out int offset, out int step, bool wide, bool fixedStep)
    {
        // Waits until the counter holds at least three sweeps, takes the strongest bar over the
        // last three, and returns its frequency, its offset from the target in Hz, and a step for
        // dividing that offset. The out values keep their defaults (-120, 300, 1000) when it fails
        // before the peak is read.
        bool result = true;
        string text = string.Empty;
        peakFrequency = -120d;
        offset = 300;
        step = 1000;
        try
        {
            AdvanceStep(true);
            // Up to 300 reads 10 ms apart, so at least about 3 s, before giving up.
            int attempts = 300;
            for (; counter.GetCount() < 3u && attempts > 0; attempts--)
            {
                ReadResponse(true, out text);
                Thread.Sleep(10);
            }
            if (attempts <= 0)
            {
                WriteLog(StringTable.Lookup(1231888348), true);
                return false;
            }
            // MaxBar spans counts minus 3 through minus 1, the three most recent sweeps; the loop
            // above ensures the count is at least 3, so the unsigned subtraction cannot wrap.
            Sweep sweep = counter.MaxBar(counter.GetCount() - 3u, counter.GetCount() - 1u);
            ushort peakIndex = sweep.GetPeakIndex();
            peakFrequency = sweep.GetFrequency(peakIndex);
            // Same Hz convention as the searches: peak MHz times 10^6 minus target kHz times 1000.
            offset = Convert.ToInt32(peakFrequency * 1000 * 1000 - frequency * 1000);
            int distance = Math.Abs(offset);
            double amplitude = sweep.GetAmplitude(peakIndex);
            // Amplitude floor; in wide mode it drops to -110 on every model except
            // MODEL_WSUB1G_PLUS.
            double threshold = -60d;
            if (wide)
            {
                if (deviceModel != ChartMath.DeviceModel.MODEL_WSUB1G_PLUS)
                {
                    threshold = -110d;
                }
                // In wide mode, 600 points selects LookupCodeWide and any other count
                // LookupCodeAlt; all tables take the offset in kHz.
                if (points == 600)
                {
                    step = LookupCodeWide(offset / 1000.0);
                }
                else
                {
                    step = LookupCodeAlt(offset / 1000.0);
                }
            }
            else if (fixedStep)
            {
                // fixedStep ignores the offset and always yields 914.
                step = 914;
            }
            else if (points == 300)
            {
                step = LookupCodeMid(offset / 1000.0);
            }
            else
            {
                step = LookupCodeNarrow(offset / 1000.0);
            }
            WriteLog(StringTable.Lookup(1231886363) + (offset / 1000.0).ToString() + StringTable.Lookup(1231887573) + code.ToString(StringTable.Lookup(1231837187))
                + StringTable.Lookup(1231886454) + step.ToString() + StringTable.Lookup(1231886436) + counter.GetCount().ToString()
                + StringTable.Lookup(1231886418) + amplitude.ToString(StringTable.Lookup(1231843201)) + StringTable.Lookup(1231886404)
                + peakFrequency.ToString(StringTable.Lookup(1231841297)) + StringTable.Lookup(1231841971), true);
            // Rejects a peak more than 500000 Hz from the target or weaker than the threshold; it
            // logs and posts an error, but the out values already computed are still returned.
            if (distance > 500000 || amplitude < threshold)
            {
                string message = StringTable.Lookup(1231886518) + (frequency / 1000.0).ToString(StringTable.Lookup(1231841297)) + StringTable.Lookup(1231886465);
                WriteLog(StringTable.Lookup(1231886691) + message, false);
                PostError(message);
                result = false;
            }
            if (result)
            {
                PostMessage(StringTable.Lookup(1231887609) + (offset / 1000.0).ToString() + StringTable.Lookup(1231887573) + code.ToString(StringTable.Lookup(1231837187)));
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged and turned into a false result rather than rethrown.
            WriteLog(StringTable.Lookup(1231886691) + ex.ToString(), false);
            result = false;
        }
        return result;
    }

    private int LookupCodeWide(double offset)
    {
        // Maps an offset in kHz to a step by ascending bands: below -35, -35 to 0, 0 to 35, 35 to
        // 45, then 45 and up; for example -20 falls in the second band and returns 1181.
        int code = 0;
        if (offset < -35d)
        {
            code = 1420;
        }
        else if (offset < 0d)
        {
            code = 1181;
        }
        else if (offset < 35d)
        {
            code = 743;
        }
        else if (offset < 45d)
        {
            code = 716;
        }
        else
        {
            code = 714;
        }
        return code;
    }

    private int LookupCodeAlt(double offset)
    {
        // Six ascending bands with bounds -43, -15, 0, 16 and 33; an offset of exactly 0 fails the
        // first three tests and returns 785.
        int code = 0;
        if (offset < -43d)
        {
            code = 1214;
        }
        else if (offset < -15d)
        {
            code = 1190;
        }
        else if (offset < 0d)
        {
            code = 1009;
        }
        else if (offset < 16d)
        {
            code = 785;
        }
        else if (offset < 33d)
        {
            code = 787;
        }
        else
        {
            code = 645;
        }
        return code;
    }

    private int LookupCodeNarrow(double offset)
    {
        // Tests bounds from the top with a strict >, so a value on a bound falls to the band
        // below: 23 returns 573 and 0 returns 454.
        int code = 0;
        if (offset > 23d)
        {
            code = 781;
        }
        else if (offset > 0d)
        {
            code = 573;
        }
        else if (offset > -11d)
        {
            code = 454;
        }
        else
        {
            code = 399;
        }
        return code;
    }

    private int LookupCodeMid(double offset)
    {
        // Same descending scheme with bounds 25, 0 and -7; for example -3 returns 512 and -10
        // returns 677.
        int code = 0;
        if (offset > 25d)
        {
            code = 795;
        }
        else if (offset > 0d)
        {
            code = 592;
        }
        else if (offset > -7d)
        {
            code = 512;
        }
        else
        {
            code = 677;
        }
        return code;
    }

    public double RoundToMilli(double value)
    {
        // Scales by 1000, rounds, truncates to int and scales back: 539.9444 becomes 539944 and
        // then 539.944. Math.Round rounds an exact .5 to the even neighbour.
        return (int)Math.Round(value * 1000d) / 1000d;
    }

    private bool CheckLimitReached(byte code, bool narrow)
    {
        // Returns false, logging and posting an error, when code sits on 0 or on the limit: 127
        // when narrow is true, otherwise 255.
        bool result = true;
        byte limit = 255;
        if (narrow)
        {
            limit = 127;
        }
        if (code == limit || code == 0)
        {
            result = false;
            string message = StringTable.Lookup(1231886673) + code.ToString(StringTable.Lookup(1231837187));
            WriteLog(message, true);
            PostError(message);
        }
        return result;
    }

    public void ResetDevice()
    {
        // Restores defaults, sending each command only when the cached field differs and pausing
        // 50 ms after each one. It then sets baseIndex and attenuation2 by model, notifies, waits
        // 500 ms and reads one response whose text is discarded.
        if (accuracy != 0d)
        {
            accuracy = 0d;
        }
        if (speed > 111)
        {
            SendResolution(112);
            Thread.Sleep(50);
        }
        if (holdMode != ChartMath.HoldMode.DISABLED)
        {
            SendReset();
            Thread.Sleep(50);
        }
        if (dspMode != DspMode.DSP_FAST)
        {
            LogStatus(DspMode.DSP_FAST);
            Thread.Sleep(50);
        }
        if (gainOffset != 0)
        {
            SetSlew(0);
            Thread.Sleep(50);
        }
        if (connectionMode != ChartMath.ConnectionMode.Direct)
        {
            SetGainSetting(ChartMath.ConnectionMode.Direct);
            Thread.Sleep(50);
        }
        if (deviceModel == ChartMath.DeviceModel.MODEL_WSUB1G_PLUS)
        {
            // MODEL_WSUB1G_PLUS uses baseIndex 175 and attenuation2 69 or 101 depending on
            // IsPortOpenMode; other models use 181 and 0.
            baseIndex = 175;
            if (IsPortOpenMode())
            {
                attenuation2 = 69;
            }
            else
            {
                attenuation2 = 101;
            }
        }
        else
        {
            baseIndex = 181;
            attenuation2 = 0;
        }
        NotifyChanged();
        Thread.Sleep(500);
        string test = string.Empty;
        ReadResponse(true, out test);
    }
    public void SaveLogFile()
    {
        // Only with a device present does it build a prefix followed by year minus 2000, month,
        // day, hour, minute and second, each formatted alike, and write it through WeFlash at 50;
        // the 1 s wait and NotifyChangedAgain run either way.
        if (hasDevice)
        {
            DateTime dt = DateTime.Now;
            string s = StringTable.Lookup(1231886748) + (dt.Year - 2000).ToString(StringTable.Lookup(1231886722))
                + dt.Month.ToString(StringTable.Lookup(1231886722)) + dt.Day.ToString(StringTable.Lookup(1231886722))
                + dt.Hour.ToString(StringTable.Lookup(1231886722)) + dt.Minute.ToString(StringTable.Lookup(1231886722)) + dt.Second.ToString(StringTable.Lookup(1231886722));
            int adr = 50;
            WeFlash(adr, s);
        }
        Thread.Sleep(1000);
        NotifyChangedAgain();
    }

    /// <summary>
    /// Waits until the sweep width reported by the device matches the requested range.
    /// </summary>
    /// <returns>FALSE - если ширина не совпала, TRUE - удачные установки.</returns>
    private bool WaitForLevel(double f1, double f2)
    {
        // Resends the sweep, then polls up to 100 times at 100 ms until GetSweepWidth is within
        // 0.005 of f2 - f1; for 539.944 to 540.056 any width strictly between 0.107 and 0.117
        // passes.
        AdvanceStep(true);
        Thread.Sleep(100);
        SendStepSweep(f1, f2, -10, -120, 0, 500);
        bool opt = false;
        int i;
        double mem = 0;
        double delta = f2 - f1;
        string test = string.Empty;
        for (i = 0; i < 100 && !opt; i++)
        {
            // An empty message is posted on every tenth poll, starting with the first.
            if (i % 10 == 0)
            {
                PostMessage(string.Empty);
            }
            ReadResponse(true, out test);
            mem = GetSweepWidth();
            double Yor = Math.Abs(mem - delta);
            if (Yor < 0.005)
            {
                opt = true;
            }
            if (!opt)
            {
                Thread.Sleep(100);
            }
        }
        if (!opt)
        {
            // On timeout, logs the last width read beside the expected one.
            WriteLog(StringTable.Lookup(1231886731) + mem.ToString(StringTable.Lookup(1231841297)) + StringTable.Lookup(1231825145)
                + delta.ToString(StringTable.Lookup(1231841297)), true);
        }
        return opt;
    }


    public void AddMessageListener(EventHandler value)
    {
        // Adds a handler without a lock: it combines against a snapshot and swaps the result in
        // with CompareExchange, retrying with the freshly read value if another thread changed
        // messageHandler in between, so concurrent adds are not lost.
        EventHandler handler = messageHandler;
        EventHandler comparand;
        do
        {
            comparand = handler;
            EventHandler newDelegate = (EventHandler)Delegate.Combine(comparand, value);
            handler = Interlocked.CompareExchange(ref messageHandler, newDelegate, comparand);
        }
        while ((object)handler != comparand);
    }
    public void RemoveMessageListener(EventHandler value)
    {
        // Mirror of AddMessageListener using Delegate.Remove; removing the last handler leaves the
        // field null.
        EventHandler handler = messageHandler;
        EventHandler comparand;
        do
        {
            comparand = handler;
            EventHandler newDelegate = (EventHandler)Delegate.Remove(comparand, value);
            handler = Interlocked.CompareExchange(ref messageHandler, newDelegate, comparand);
        }
        while ((object)handler != comparand);
    }
    private void OnMessage(LogEventArgs e)
    {
        // With no subscribers, the message is dropped.
        if (messageHandler != null)
        {
            messageHandler(this, e);
        }
    }
    private void PostMessage(string str)
    {
        OnMessage(new LogEventArgs(str));
    }
    public void AddErrorListener(EventHandler value)
    {
        // Error listeners use the same compare-and-swap loop on errorHandler; PostError is their
        // only raiser here.
        EventHandler handler = errorHandler;
        EventHandler comparand;
        do
        {
            comparand = handler;
            EventHandler newDelegate = (EventHandler)Delegate.Combine(comparand, value);
            handler = Interlocked.CompareExchange(ref errorHandler, newDelegate, comparand);
        }
        while ((object)handler != comparand);
    }
    public void RemoveErrorListener(EventHandler value)
    {
        EventHandler handler = errorHandler;
        EventHandler comparand;
        do
        {
            comparand = handler;
            EventHandler newDelegate = (EventHandler)Delegate.Remove(comparand, value);
            handler = Interlocked.CompareExchange(ref errorHandler, newDelegate, comparand);
        }
        while ((object)handler != comparand);
    }
    private void OnError(LogEventArgs e)
    {
        if (errorHandler != null)
        {
            errorHandler(this, e);
        }
    }
    private void PostError(string str)
    {
        OnError(new LogEventArgs(str));
    }
    public void AddStateListener(EventHandler value)
    {
        // State listeners are stored in onFault with the same compare-and-swap loop, and
        // OnStateChanged raises them.
        EventHandler handler = onFault;
        EventHandler comparand;
        do
        {
            comparand = handler;
            EventHandler newDelegate = (EventHandler)Delegate.Combine(comparand, value);
            handler = Interlocked.CompareExchange(ref onFault, newDelegate, comparand);
        }
        while ((object)handler != comparand);
    }
    public void RemoveStateListener(EventHandler value)
    {
        EventHandler handler = onFault;
        EventHandler comparand;
        do
        {
            comparand = handler;
            EventHandler newDelegate = (EventHandler)Delegate.Remove(comparand, value);
            handler = Interlocked.CompareExchange(ref onFault, newDelegate, comparand);
        }
        while ((object)handler != comparand);
    }
    private void OnStateChanged(EventArgs e)
    {
        if (onFault != null)
        {
            onFault(this, e);
        }
    }
}
