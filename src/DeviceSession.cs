/*
 * Holds the state of one connection to an RF analyzer-type device: which hardware models are
 * attached, the gain or attenuator setting, calibration data, serial keys and an authentication
 * handshake. The constructor starts a background reader thread and a ChartWorker, and the worker
 * is handed the shared message queue, weight table and bar series. Capability predicates combine
 * primaryModel, secondaryModel, deviceModel, the demo flag, the measured frequency and firmware
 * version checks, and the public getters answer from these. Human-readable labels come from
 * StringTable lookups, and the static modelNames table must be filled by a constructor before the
 * static label or parse helpers are used. TryHandshake decodes a challenge, sends a request, polls
 * ReadResponse until handshakeKey is set, and then sends the encoded reply built by
 * SendHandshakeReply.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Security.Cryptography;
using System.Threading;

internal sealed partial class DeviceSession : IDisposable
{
    private bool busy;
    private string deviceLabel;
    private string firmwareVersion;
    private bool isLogging;
    private byte[] payload;
    private double[] samples;
    private bool autoReconnect;
    private bool isPaused;
    private ChartMath.MeasureKind resultMode;
    private bool ownsPort;
    private DspMode dspMode;
    /// <summary>
    /// Counter that is read and cleared through GetErrorCount and ResetErrorCount; other code
    /// increments it.
    /// </summary>
    private uint errorCount;
    /// <summary>
    /// The current gain or attenuator setting, and the index into gainTable through its byte value.
    /// </summary>
    private ChartMath.ConnectionMode connectionMode;
    private ChartMath.HoldMode holdMode;
    private ChartMath.SweepMode2 sweepMode;
    private bool calibratedLow;
    private bool calibratedHigh;
    private float[] calibrationTable;
    private float[] scaleTable;
    private int calibrationIndex;
    private bool isCalibrated;
    public byte[] RawFrame;
    private uint calibrationOffset;
    private bool isBusy;
    /// <summary>
    /// Filled while TryHandshake is polling; SendHandshakeReply XORs its first 8 bytes with the
    /// challenge block, so it must hold at least 8 bytes by then.
    /// </summary>
    private byte[] handshakeKey;
    private byte channelIndex;
    private bool isSuspended;
    /// <summary>
    /// Another session linked through SetParentDevice; this class only stores the reference.
    /// </summary>
    private DeviceSession companion;
    private bool hasDevice;
    private uint serialNumber;
    private string firmwareVersion2;
    private DateTime lastSampleTime;
    private string productName;
    private string serialNumber2;
    private string angleText;
    /// <summary>
    /// In MODE_WIFI_ANALYZER, SupportsAnalyzerSweep reports false whatever the model.
    /// </summary>
    private ChartMath.OperatingMode operatingMode;
    private double currentPosition;
    private bool autoStart;
    private bool hasPendingSweep;
    private bool hasPendingStatus;
    private double markerOffset;
    private float gainDb;
    private float gainOffset;
    private double accuracy;
    private string deviceTag;
    private BarSeries primarySweeps;
    private BarSeries counter;
    private PageStore capabilities;
    private ushort sampleIndex;
    private bool isAligned;
    /// <summary>
    /// Compared against fixed thresholds in IsLowBandEnabled and IsRfetab5955, so its unit has to
    /// stay MHz.
    /// </summary>
    private double frequencyMhz;
    private double bandwidth;
    private double minBound;
    private double lowerLimit;
    private double centerFreq;
    private double centerLevel;
    private ushort stepCount;
    private bool hasAlarm;
    private byte gainCode;
    private bool isInverted;
    private bool isLocked;
    private byte attenuation;
    private bool isPeakHold;
    private byte detectorMode;
    private int frameCount;
    private double averageInterval;
    private ChartWorker frameProcessor;
    private bool isPaused2;
    private bool isTraceEnabled;
    public FlashImage[] Bands;
    public FlashImage[] Ranges;
    public FlashImage[] Presets;
    private bool isBusy2;
    private bool isConnecting;
    private List<EntryHeader> records;
    private List<Tile> annotations;
    private List<EntryHeader> auxRecords;
    private List<EntryHeader> allRecords;
    private byte recordsParsed;
    private DateTime lastRecordTime;
    private uint errorCount2;
    private bool hasResponse;
    private bool isDirty;
    private bool isSaved;
    private bool isDemo;
    private bool isOffline;
    private volatile ushort maxRetries;
    private WeightTable gate;
    private double[][] sweepBuffers;
    private ushort minIndex;
    private ushort maxIndex;
    private volatile bool invertMode;
    private volatile bool isReading;
    private volatile bool isWriting;
    private volatile bool isClosing;
    private volatile ushort sequenceNumber;
    private ushort sequenceEnd;
    private double levelLow;
    private double levelHigh;
    private double gainOffset2;
    private double gainScale;
    private bool isBusyWait;
    private string[] knownDevices;
    private string[] foundPorts;
    private EventHandler connectionChanged;
    private EventHandler dataReceived;
    private int bufferIndex;
    private EventHandler onData;
    private EventHandler errorRaised;
    private EventHandler modeChanged;
    private EventHandler onSettingsChanged;
    private EventHandler onGainChanged;
    private EventHandler channelChanged;
    private EventHandler onTraceUpdated;
    private EventHandler deviceFound;
    private EventHandler onAlarm;
    private EventHandler disconnectedEvent;
    private BarSeries activeSession;
    private Sweep currentCapture;
    private EventHandler configChanged;
    private EventHandler onRangeChanged;
    private EventHandler onLockChanged;
    private EventHandler frameDecoded;
    private EventHandler linkLost;
    private EventHandler onPollDone;
    private EventHandler closed;
    private EventHandler StatusChanged;
    private EventHandler ConnectionFailed;
    private EventHandler DataUpdated;
    private bool isQuiet;
    private string identity;
    private volatile bool busy2;
    private bool hasFlag;
    private ushort lastCrc;
    private bool crcEnabled;
    private byte baseIndex;
    private byte attenuation2;
    private SettingsSnapshot snapshot;
    private float gainValue;
    private bool isScanning;
    private volatile bool isRefreshing;
    private EventHandler messageHandler;
    private EventHandler errorHandler;
    private EventHandler onFault;
    /// <summary>
    /// The same queue instance is passed to frameProcessor in the constructor, so items enqueued
    /// here are visible to that worker.
    /// </summary>
    private ConcurrentQueue<object> messageQueue;
    private volatile bool isWorkerRunning;
    private volatile bool isStopRequested;
    private bool autoReconnect2;
    private volatile bool connected;
    /// <summary>
    /// Background thread that runs ReaderLoop; it is created and started in the constructor.
    /// </summary>
    private Thread readerThread;
    private volatile bool isPaused3;
    /// <summary>
    /// Static, so the flag is shared by every DeviceSession in the process.
    /// </summary>
    private static volatile bool debugEnabled;
    /// <summary>
    /// Stays null if SerialPort construction fails in the constructor.
    /// </summary>
    private SerialPort serialPort;
    private volatile bool echoSend;
    private volatile bool echoReceive;
    private Calibrator calibrator = new Calibrator();
    /// <summary>
    /// Returned by GetUpdateInterval. IsChannel28 and IsChannel13 test speed + 1, so the default of
    /// 111 matches neither check.
    /// </summary>
    private ushort speed = 111;
    /// <summary>
    /// Indexed by the byte value of a ConnectionMode: 0 gives 0 dB, 1 gives +30, 2 gives -25 and 3
    /// gives +60. GetGainStep returns 0 for any value of 4 or higher.
    /// </summary>
    private float[] gainTable = new float[] {
        0.0f,
        30.0f,
        (-25.0f),
        60.0f
    };
    private double baseNoise = 25d;
    private uint[] magicNumbers = new uint[] { 1426686263u };
    private string lastError = string.Empty;
    private bool isKeyAssigned = true;
    private string modelCode = string.Empty;
    private bool enabled = true;
    private ChartMath.DeviceModel primaryModel = ChartMath.DeviceModel.MODEL_NONE;
    private ChartMath.DeviceModel secondaryModel = ChartMath.DeviceModel.MODEL_NONE;
    private ChartMath.DeviceModel deviceModel = ChartMath.DeviceModel.MODEL_NONE;
    private double calibrationFactor = 0.112;
    private double minimumLevel = 100d;
    private double baseLevel = 430d;
    private double displayLevel = 430d;
    private double frequencyMax = 440d;
    private double displayTop = 440d;
    private double bottomLevel = -120d;
    private double offsetA = 35d;
    private double lowerLimitAlt = -120d;
    private bool autoRefresh = true;
    private bool isCalibrationOn = true;
    private RecordStore config = new RecordStore();
    private ushort pointCount = 1;
    private double minLevel = -100d;
    private double maxLevel = 0.25;
    private double maxLevel2 = -100d;
    private double referenceLevel = 15d;
    private TimeSpan elapsed = TimeSpan.Zero;
    private bool isActive = true;
    private int debugLevel = 10;
    private List<Sweep> measurements = new List<Sweep>();
    private List<string> messages = new List<string>();
    private bool useSerial = true;
    private ProfileData calibration = new ProfileData();
    private bool isRetryEnabled = true;
    /// <summary>
    /// Fixed array of 100 slots allocated per instance.
    /// </summary>
    private LogEventArgs[] channels = new LogEventArgs[100];
    private bool isActive2 = true;
    private string deviceName = string.Empty;
    private ushort minFrequencyKhz = 100;
    private ushort maxFrequencyKhz = 1000;
    private ushort minSpan = 100;
    private ushort maxSpan = 1000;
    private string serialText = string.Empty;
    private string productCode = string.Empty;
    private string hardwareRevision = string.Empty;
    private volatile string pendingText = string.Empty;
    private ushort rawValue = 5;
    /// <summary>
    /// Uses the same lookup key as the default branch of FormatGainLabel.
    /// </summary>
    private volatile string defaultLabel = StringTable.Lookup(1231896242);
    private List<ushort> indexList = new List<ushort>();
    private Angle angleValue = Angle.UNKNOWN;
    /// <summary>
    /// Created per instance and not owned by any thread at construction.
    /// </summary>
    private Mutex deviceMutex = new Mutex();
    private string lastMessage = string.Empty;

    public DeviceSession(bool useSerialPort, bool ownsSerialPort = false)
    {
        // Both flags are stored before anything else, so the later steps of this constructor can
        // read them.
        useSerial = useSerialPort;
        ownsPort = ownsSerialPort;
        // Rebuilds the static modelNames table. Every new session overwrites the shared array that
        // GetModelLabel and ParseModel read.
        InitializeModelNames();
        SetIsActive(true);
        SetResultMode(default(ChartMath.MeasureKind));
        // A fixed early date, so any real sample time compares as later.
        lastSampleTime = new DateTime(2000, 1, 1);
        primarySweeps = new BarSeries(1024u, true);
        capabilities = new PageStore();
        gate = new WeightTable();
        // A second, much larger BarSeries, given to frameProcessor below together with gate and
        // messageQueue.
        counter = new BarSeries(102400u, false);
        sampleIndex = 0;
        // The queue has to exist before ChartWorker is constructed, because the worker receives
        // this instance.
        messageQueue = new ConcurrentQueue<object>();
        frameProcessor = new ChartWorker(messageQueue, gate, counter);
        // Set before the reader thread starts, so ReaderLoop sees the paused state from its first
        // iteration.
        isPaused3 = true;
        ThreadStart start = new ThreadStart(ReaderLoop);
        readerThread = new Thread(start);
        // As a background thread it does not keep the process alive on its own.
        readerThread.IsBackground = true;
        readerThread.Start();
        // The reader thread and the chart worker both run from here on, before the record lists
        // below are created.
        frameProcessor.Start();
        WriteLog(StringTable.Lookup(1231896248), false);
        isBusy2 = true;
        SetDefaultState(true);
        records = new List<EntryHeader>();
        annotations = new List<Tile>();
        auxRecords = new List<EntryHeader>();
        allRecords = new List<EntryHeader>();
        // A failure here is only logged. The session stays usable for everything that does not
        // touch serialPort.
        try
        {
            serialPort = new SerialPort();
        }
        catch (Exception ex)
        {
            WriteLog(StringTable.Lookup(1231896195) + ex.ToString(), false);
        }
    }

    /// <summary>
    /// Static byte arrays shared by all instances.
    /// </summary>
    private static byte[][] initPayloads = new byte[][] {
        new byte[] { 8, 74, 9, 75, 67, 242, 189, 49, 2, 251, 0, 16, 0, 12, 163, 251, 0, 35, 194, 26, 3, 235, 82, 3, 155, 11, 195, 235, 195, 51, 192, 26, 128, 178, 112, 71, 109, 78, 198, 65, 5, 0, 2, 0 },
        new byte[] { 1, 235, 209, 115, 202, 15, 178, 235, 208, 127, 79, 234, 99, 3, 20, 191, 192, 26, 192, 24, 144, 251, 241, 240, 0, 178, 112, 71 },
        new byte[] { 0, 41, 186, 191, 1, 235, 209, 115, 160, 235, 99, 0, 0, 235, 97, 0, 144, 251, 241, 240, 128, 178, 112, 71 }
    };
    /// <summary>
    /// Null until the first DeviceSession constructor runs InitializeModelNames. Until then
    /// GetModelLabel and ParseModel throw NullReferenceException.
    /// </summary>
    private static string[] modelNames = null;
    /// <summary>
    /// Captured once, during type initialization, on whichever thread first touches DeviceSession.
    /// </summary>
    private static int ownerThreadId = Thread.CurrentThread.ManagedThreadId;

    /// <summary>
    /// Checks run in a fixed priority order: connected first, then a WSUB3G base without an add-on,
    /// then a WSUB1G+ primary, then demo. The connected result uses the same lookup as the final
    /// fallback.
    /// </summary>
    public string DescribeModel()
    {
        if (IsConnected(false))
        {
            return StringTable.Lookup(1231896276);
        }
        if (IsWsub3GBase())
        {
            return StringTable.Lookup(1231896280);
        }
        if (GetPrimaryModel() == ChartMath.DeviceModel.MODEL_WSUB1G_PLUS)
        {
            return StringTable.Lookup(1231896268);
        }
        if (IsDemoMode())
        {
            return StringTable.Lookup(1231896368);
        }
        return StringTable.Lookup(1231896276);
    }
    public bool IsBusy()
    {
        return busy;
    }
    public void SetBusy(bool a)
    {
        busy = a;
    }
    public string TakeLastMessage()
    {
        // Read-then-clear; a second call returns an empty string until deviceLabel is set again.
        // The two steps are not atomic.
        string text = deviceLabel;
        deviceLabel = string.Empty;
        return text;
    }
    public string GetStatusText()
    {
        return firmwareVersion;
    }
    public bool IsReady()
    {
        return isLogging;
    }
    public byte[] GetPayload()
    {
        return payload;
    }
    public ushort GetUpdateInterval()
    {
        return speed;
    }
    public void SetUpdateInterval(ushort a)
    {
        speed = a;
    }
    public ChartMath.MeasureKind GetResultMode()
    {
        return resultMode;
    }
    public void SetResultMode(ChartMath.MeasureKind a)
    {
        resultMode = a;
    }
    public bool IsWideband()
    {
        // True for a WSUB1G+ primary, demo mode, any W5 model, or a 6G+ add-on with no primary
        // model.
        return primaryModel == ChartMath.DeviceModel.MODEL_WSUB1G_PLUS || IsDemoMode() || IsW5Model() || IsSixGAddon();
    }
    public bool IsW5Model()
    {
        return primaryModel == ChartMath.DeviceModel.MODEL_W5G3G || primaryModel == ChartMath.DeviceModel.MODEL_W5G4G || primaryModel == ChartMath.DeviceModel.MODEL_W5G5G;
    }
    public bool IsWsub3GBase()
    {
        // Demo mode is excluded here, so a demo session is never treated as the WSUB3G base even
        // when the models match.
        return primaryModel == ChartMath.DeviceModel.MODEL_WSUB3G && secondaryModel == ChartMath.DeviceModel.MODEL_NONE && !isDemo;
    }
    public bool IsSixGAddon()
    {
        return primaryModel == ChartMath.DeviceModel.MODEL_NONE && secondaryModel == ChartMath.DeviceModel.MODEL_6G_PLUS;
    }
    public bool IsSub3GOrW5()
    {
        return IsWsub3GBase() || IsW5Model();
    }
    public bool IsChannel28()
    {
        // Example: speed 27 gives 28 and passes, provided IsLowBandEnabled holds. A speed of 28
        // fails.
        return IsLowBandEnabled() && (speed + 1) == 28;
    }
    public bool IsChannel13()
    {
        return IsLowBandEnabled() && (speed + 1) == 13;
    }
    public bool IsLowBandEnabled()
    {
        // Example: a 6G at 6000 MHz gives true. An RFETABPRO at 5900 MHz gives true, but at 6000
        // MHz it gives false because IsRfetab5955 takes over. Any model below 5160 MHz gives
        // false.
        return (!IsRfetab5955() && (deviceModel == ChartMath.DeviceModel.MODEL_6G || deviceModel == ChartMath.DeviceModel.MODEL_6G_PLUS || deviceModel == ChartMath.DeviceModel.MODEL_RFETABPRO)) && frequencyMhz >= 5160.0;
    }
    public bool IsRfetab5955()
    {
        return deviceModel == ChartMath.DeviceModel.MODEL_RFETABPRO && frequencyMhz >= 5955.0;
    }
    public bool IsDemoMode()
    {
        return isDemo;
    }
    public bool IsAdvancedAddon()
    {
        return secondaryModel == ChartMath.DeviceModel.MODEL_4G_PLUS || secondaryModel == ChartMath.DeviceModel.MODEL_6G_PLUS;
    }
    public bool IsAnyAddon()
    {
        return secondaryModel == ChartMath.DeviceModel.MODEL_2400_PLUS || IsAdvancedAddon();
    }
    public bool IsAdvancedBase()
    {
        return deviceModel == ChartMath.DeviceModel.MODEL_4G_PLUS || deviceModel == ChartMath.DeviceModel.MODEL_6G_PLUS;
    }
    public bool IsRfetabPro()
    {
        return deviceModel == ChartMath.DeviceModel.MODEL_RFETABPRO;
    }
    public bool IsConnectedCapable()
    {
        // Needs all three: IsConnected(false), a non-NONE secondary model, and hasDevice.
        return IsConnected(false) && secondaryModel != ChartMath.DeviceModel.MODEL_NONE && hasDevice;
    }
    public bool IsPortOpenMode()
    {
        // GetAngleValue is three-state. ENABLED and DISABLED feed the two checks here, and UNKNOWN
        // makes IsPortNotBusy false.
        return GetAngleValue() == Angle.ENABLED;
    }
    public bool IsPortClosedMode()
    {
        return GetAngleValue() == Angle.DISABLED;
    }
    public bool IsPortNotBusy()
    {
        return GetAngleValue() != Angle.UNKNOWN;
    }
    public bool SupportsAnalyzerSweep()
    {
        // The model list is checked first, but the WiFi-analyzer operating mode vetoes every model
        // in it.
        return (deviceModel == ChartMath.DeviceModel.MODEL_WSUB1G_PLUS || IsAdvancedBase() || IsDemoMode() || IsWsub3GBase() || IsW5Model() || IsRfetabPro()) && operatingMode != ChartMath.OperatingMode.MODE_WIFI_ANALYZER;
    }
    public bool SupportsFastSweep()
    {
        return deviceModel == ChartMath.DeviceModel.MODEL_WSUB1G_PLUS || deviceModel == ChartMath.DeviceModel.MODEL_2400_PLUS || IsDemoMode() || IsWsub3GBase() || IsAdvancedBase() || IsRfetabPro();
    }
    public bool IsAdvancedBaseOnly()
    {
        return IsAdvancedBase();
    }
    public bool IsVersion315()
    {
        // Requires both a 2400+ device and firmware 3.15 or newer.
        return deviceModel == ChartMath.DeviceModel.MODEL_2400_PLUS && IsFirmwareAtLeast(3.15);
    }
    public bool RequiresCalibration()
    {
        // WSUB3G counts only when IsWsub3GBase is false, i.e. when an add-on is present or demo is
        // on. Note that this tests deviceModel, while IsWsub3GBase tests primaryModel.
        return deviceModel == ChartMath.DeviceModel.MODEL_RFETABPRO || deviceModel == ChartMath.DeviceModel.MODEL_2400 || deviceModel == ChartMath.DeviceModel.MODEL_2400_PLUS || ((deviceModel == ChartMath.DeviceModel.MODEL_WSUB3G && !IsWsub3GBase()) || deviceModel == ChartMath.DeviceModel.MODEL_4G_PLUS || deviceModel == ChartMath.DeviceModel.MODEL_6G || deviceModel == ChartMath.DeviceModel.MODEL_6G_PLUS || IsW5Model());
    }
    public bool IsWsubLiveMode()
    {
        // Reads the volatile connected flag, so the result can change between calls from other
        // threads.
        return connected && (deviceModel == ChartMath.DeviceModel.MODEL_WSUB1G_PLUS || deviceModel == ChartMath.DeviceModel.MODEL_WSUB1G || deviceModel == ChartMath.DeviceModel.MODEL_WSUB3G);
    }
    public DspMode GetStatus()
    {
        return dspMode;
    }
    public void LogStatus(DspMode a)
    {
        // Sends the DspMode as its numeric byte value in decimal text after the command prefix.
        SendMessage(StringTable.Lookup(1231896356) + Convert.ToByte(a).ToString());
    }
    public uint GetErrorCount()
    {
        return errorCount;
    }
    public void ResetErrorCount()
    {
        errorCount = 0u;
    }
    public float GetGain()
    {
        return GetGainStep(connectionMode);
    }
    private float GetGainStep(ChartMath.ConnectionMode a)
    {
        // A 2400+ device always gets 0 dB. Otherwise a mode whose byte value falls outside
        // gainTable also gives 0 instead of throwing.
        if (deviceModel == ChartMath.DeviceModel.MODEL_2400_PLUS || Convert.ToByte(a) >= gainTable.Length)
        {
            return 0f;
        }
        return gainTable[Convert.ToByte(a)];
    }
    public ChartMath.ConnectionMode GetGainSetting()
    {
        return connectionMode;
    }
    public void SetGainSetting(ChartMath.ConnectionMode a)
    {
        if (SupportsFastSweep())
        {
            // The command carries the mode's byte value as decimal text. Only models that pass
            // SupportsFastSweep send anything; for the rest the call does nothing.
            byte b = Convert.ToByte(a);
            // On a 2400+, a request for LNA_12dB is sent as the LNA_25dB code. This method only
            // sends the command and leaves connectionMode unchanged.
            if (deviceModel == ChartMath.DeviceModel.MODEL_2400_PLUS && a == ChartMath.ConnectionMode.LNA_12dB)
            {
                b = Convert.ToByte(ChartMath.ConnectionMode.LNA_25dB);
            }
            SendMessage(StringTable.Lookup(1231896365) + b.ToString());
        }
    }
    public double GetNoiseFloor()
    {
        return baseNoise;
    }
    public float GetLowerLimit()
    {
        // The display floor moves with the gain step. Example: with a +30 step this gives -90, and
        // with -25 it gives -145.
        return -120f + GetGain();
    }
    public float GetUpperLimit()
    {
        // The ceiling shifts the same way. Example: +30 gives 65, and +60 gives 95.
        return 35f + GetGain();
    }
    public ChartMath.HoldMode GetPowerState()
    {
        return holdMode;
    }
    private void InitializeModelNames()
    {
        // Indices match the numeric values of ChartMath.DeviceModel. GetModelLabel and ParseModel
        // rely on that mapping.
        modelNames = new string[256];
        for (int i = 0; i < modelNames.Length; i++)
        {
            // Every slot first receives the same default text. Only the indices assigned below get
            // their own label.
            modelNames[i] = StringTable.Lookup(1231896341);
        }
        modelNames[0] = StringTable.Lookup(1231896345);
        modelNames[1] = StringTable.Lookup(1231896332);
        modelNames[2] = StringTable.Lookup(1231896435);
        modelNames[3] = StringTable.Lookup(1231896422);
        modelNames[4] = StringTable.Lookup(1231896427);
        modelNames[5] = StringTable.Lookup(1231896414);
        modelNames[6] = StringTable.Lookup(1231896467);
        modelNames[10] = StringTable.Lookup(1231896472);
        modelNames[11] = StringTable.Lookup(1231896566);
        modelNames[12] = StringTable.Lookup(1231896569);
        modelNames[13] = StringTable.Lookup(1231896553);
        modelNames[14] = StringTable.Lookup(1231896539);
        modelNames[16] = StringTable.Lookup(1231896387);
        modelNames[17] = StringTable.Lookup(1231896499);
        modelNames[18] = StringTable.Lookup(1231896483);
        modelNames[20] = StringTable.Lookup(1231894570);
        modelNames[60] = StringTable.Lookup(1231896525);
        modelNames[61] = StringTable.Lookup(1231894591);
        // Slot 255 uses the same lookup as the default result of BuildModelLabel.
        modelNames[255] = StringTable.Lookup(1231840785);
    }
    public static string GetModelLabel(ChartMath.DeviceModel a)
    {
        // Casts the enum straight to an index. A value outside 0–255 throws
        // IndexOutOfRangeException.
        return modelNames[(int)a];
    }
    public string GetPrimaryModelLabel()
    {
        return BuildModelLabel(primaryModel, IsDemoMode(), IsSub3GOrW5(), connected);
    }
    public string GetSecondaryModelLabel()
    {
        return BuildModelLabel(secondaryModel, IsDemoMode(), IsSub3GOrW5(), connected);
    }
    public static string BuildModelLabel(ChartMath.DeviceModel a, bool b, bool c, bool d)
    {
        // When d is false, the switch is skipped and this default is returned whatever the model.
        string result = StringTable.Lookup(1231840785);
        if (d)
        {
            switch (a)
            {
                case ChartMath.DeviceModel.MODEL_433:
                    result = StringTable.Lookup(1231894555);
                    break;

                case ChartMath.DeviceModel.MODEL_868:
                    result = StringTable.Lookup(1231894529);
                    break;

                case ChartMath.DeviceModel.MODEL_915:
                    result = StringTable.Lookup(1231894647);
                    break;

                case ChartMath.DeviceModel.MODEL_WSUB1G:
                    result = StringTable.Lookup(1231894653);
                    break;

                case ChartMath.DeviceModel.MODEL_2400:
                    result = StringTable.Lookup(1231894626);
                    break;

                case ChartMath.DeviceModel.MODEL_WSUB3G:
                    result = StringTable.Lookup(1231894632);
                    // For WSUB3G, demo (b) takes precedence over c. Both override the plain WSUB3G
                    // label.
                    if (b)
                    {
                        result = StringTable.Lookup(1231894609);
                    }
                    else if (c)
                    {
                        result = StringTable.Lookup(1231894592);
                    }
                    break;

                case ChartMath.DeviceModel.MODEL_6G:
                    result = StringTable.Lookup(1231896467);
                    break;

                case ChartMath.DeviceModel.MODEL_WSUB1G_PLUS:
                    result = StringTable.Lookup(1231894706);
                    break;

                case ChartMath.DeviceModel.MODEL_AUDIOPRO:
                    result = StringTable.Lookup(1231896566);
                    break;

                case ChartMath.DeviceModel.MODEL_2400_PLUS:
                    result = StringTable.Lookup(1231894712);
                    break;

                case ChartMath.DeviceModel.MODEL_4G_PLUS:
                    result = StringTable.Lookup(1231894703);
                    break;

                case ChartMath.DeviceModel.MODEL_6G_PLUS:
                    result = StringTable.Lookup(1231894677);
                    break;

                case ChartMath.DeviceModel.MODEL_RFGEN:
                    result = StringTable.Lookup(1231894683);
                    break;

                case ChartMath.DeviceModel.MODEL_RFGEN_EXPANSION:
                    result = StringTable.Lookup(1231894671);
                    break;

                case ChartMath.DeviceModel.MODEL_W5G3G:
                    result = StringTable.Lookup(1231894780);
                    break;

                case ChartMath.DeviceModel.MODEL_W5G4G:
                    result = StringTable.Lookup(1231894766);
                    break;

                case ChartMath.DeviceModel.MODEL_W5G5G:
                    result = StringTable.Lookup(1231894736);
                    break;

                case ChartMath.DeviceModel.MODEL_RFETABPRO:
                    result = StringTable.Lookup(1231879575);
                    break;
            }
        }
        return result;
    }
    public ChartMath.DeviceModel ParseModel(string a)
    {
        ChartMath.DeviceModel result = ChartMath.DeviceModel.MODEL_NONE;
        // Scans the table in index order, and the first match wins. All unassigned slots hold the
        // same default text, so an input equal to that text parses as index 7, the first
        // unassigned slot. A null input throws on ToUpper.
        for (int i = 0; i < modelNames.Length; i++)
        {
            if (a.ToUpper() == modelNames[i])
            {
                result = (ChartMath.DeviceModel)i;
                break;
            }
        }
        return result;
    }
    public string GetFullModelName()
    {
        return BuildFullModelName(primaryModel, secondaryModel, IsDemoMode());
    }
    public static string BuildFullModelName(ChartMath.DeviceModel a, ChartMath.DeviceModel b, bool c)
    {
        string result = string.Empty;
        // Built from the enum member names, not from the modelNames table.
        string text = a.ToString();
        if (b != ChartMath.DeviceModel.MODEL_NONE)
        {
            // With an add-on present, the separator text and the secondary enum name are appended.
            // Example: a primary and a secondary become "<primary><sep><secondary>" before
            // cleanup.
            text = text + StringTable.Lookup(1231825129) + b.ToString();
        }
        // Removes every occurrence of the looked-up text and then turns underscores into spaces.
        // The string switched on below is this cleaned form.
        text = text.Replace(StringTable.Lookup(1231894722), string.Empty);
        text = text.Replace('_', ' ');
        if (text != null)
        {
            int length = text.Length;
            // Dispatch is by length, then by one distinguishing character, and ends in an exact
            // string comparison. Any text that fails the final comparison gets the shared fallback
            // label.
            switch (length)
            {
                case 2:
                    if (!(text == StringTable.Lookup(1231896467)))
                    {
                        return StringTable.Lookup(1231895361);
                    }
                    return StringTable.Lookup(1231896467);

                case 3:
                    switch (text[0])
                    {
                        case '4':
                            if (!(text == StringTable.Lookup(1231894555)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231895213);

                        case '8':
                            if (!(text == StringTable.Lookup(1231894529)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231895198);

                        case '9':
                            if (!(text == StringTable.Lookup(1231894647)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231895170);

                        default:
                            return StringTable.Lookup(1231895361);
                    }

                case 4:
                    if (!(text == StringTable.Lookup(1231894879)))
                    {
                        return StringTable.Lookup(1231895361);
                    }
                    return StringTable.Lookup(1231895287);

                case 5:
                    if (!(text == StringTable.Lookup(1231894683)))
                    {
                        return StringTable.Lookup(1231895361);
                    }
                    return StringTable.Lookup(1231895291);

                case 6:
                    switch (text[4])
                    {
                        case '1':
                            if (!(text == StringTable.Lookup(1231896422)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231896422);

                        case '3':
                            if (!(text == StringTable.Lookup(1231896414)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            // Same demo-versus-non-demo choice as the WSUB3G branch of
                            // BuildModelLabel, decided here by c.
                            if (c)
                            {
                                return StringTable.Lookup(1231894609);
                            }
                            return StringTable.Lookup(1231894592);

                        default:
                            return StringTable.Lookup(1231895361);
                    }

                case 7:
                    if (!(text == StringTable.Lookup(1231894893)))
                    {
                        return StringTable.Lookup(1231895361);
                    }
                    return StringTable.Lookup(1231895104);

                case 8:
                    if (!(text == StringTable.Lookup(1231895028)))
                    {
                        return StringTable.Lookup(1231895361);
                    }
                    return StringTable.Lookup(1231894609);

                case 9:
                    switch (text[0])
                    {
                        case '6':
                            if (!(text == StringTable.Lookup(1231894909)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231895121);

                        case 'R':
                            if (!(text == StringTable.Lookup(1231879575)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231879575);

                        default:
                            return StringTable.Lookup(1231895361);
                    }

                case 11:
                    // At length 11, the character at index 7 tells the candidates apart. Any other
                    // character falls through to the fallback after the switch.
                    switch (text[7])
                    {
                        case '2':
                            if (!(text == StringTable.Lookup(1231894839)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231895166);

                        case 'P':
                            if (!(text == StringTable.Lookup(1231894803)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231894803);

                        case 'U':
                            if (!(text == StringTable.Lookup(1231894821)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231895217);
                    }
                    return StringTable.Lookup(1231895361);

                case 12:
                    if (!(text == StringTable.Lookup(1231895043)))
                    {
                        return StringTable.Lookup(1231895361);
                    }
                    return StringTable.Lookup(1231895376);

                case 13:
                    if (!(text == StringTable.Lookup(1231894785)))
                    {
                        return StringTable.Lookup(1231895361);
                    }
                    return StringTable.Lookup(1231895150);

                case 15:
                    if (!(text == StringTable.Lookup(1231894938)))
                    {
                        return StringTable.Lookup(1231895361);
                    }
                    return StringTable.Lookup(1231895274);

                case 16:
                    if (!(text == StringTable.Lookup(1231895015)))
                    {
                        return StringTable.Lookup(1231895361);
                    }
                    return StringTable.Lookup(1231895238);

                case 18:
                    if (!(text == StringTable.Lookup(1231895006)))
                    {
                        return StringTable.Lookup(1231895361);
                    }
                    return StringTable.Lookup(1231895355);

                case 19:
                    // At length 19, the character at index 12 selects between the two candidates.
                    switch (text[12])
                    {
                        case '4':
                            if (!(text == StringTable.Lookup(1231895095)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231895304);

                        case '6':
                            if (!(text == StringTable.Lookup(1231895085)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231895396);

                        default:
                            return StringTable.Lookup(1231895361);
                    }

                case 21:
                    switch (text[0])
                    {
                        case 'R':
                            if (!(text == StringTable.Lookup(1231894850)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231895274);

                        case 'W':
                            if (!(text == StringTable.Lookup(1231894950)))
                            {
                                return StringTable.Lookup(1231895361);
                            }
                            return StringTable.Lookup(1231895327);

                        default:
                            return StringTable.Lookup(1231895361);
                    }
                default:
                    return StringTable.Lookup(1231895361);
            }
        }
        return StringTable.Lookup(1231895361);
    }
    public string GetGainLabel()
    {
        return FormatGainLabel(connectionMode);
    }
    public static string FormatGainLabel(ChartMath.ConnectionMode a)
    {
        string result = string.Empty;
        switch (a)
        {
            case ChartMath.ConnectionMode.Attenuator_30dB:
                result = StringTable.Lookup(1231895484);
                break;

            case ChartMath.ConnectionMode.Attenuator_60dB:
                result = StringTable.Lookup(1231895471);
                break;

            case ChartMath.ConnectionMode.Direct:
                result = StringTable.Lookup(1231895454);
                break;

            case ChartMath.ConnectionMode.LNA_12dB:
                result = StringTable.Lookup(1231895427);
                break;

            case ChartMath.ConnectionMode.LNA_25dB:
                result = StringTable.Lookup(1231895538);
                break;

            default:
                // Any mode without its own case, including values outside the enum, gets the
                // default label.
                result = StringTable.Lookup(1231896242);
                break;
        }
        return result;
    }
    public bool HasCalibration()
    {
        return isCalibrated;
    }
    public float GetCalibrationValue(int a)
    {
        // No bounds check: an index outside the table throws. A table that was never loaded yields
        // 0.
        if (calibrationTable != null)
        {
            return calibrationTable[a];
        }
        return 0f;
    }
    public uint GetCalibrationOffset()
    {
        return calibrationOffset;
    }
    public bool IsVerified()
    {
        return isBusy;
    }
    public bool GetActiveFlag()
    {
        // With a device present the high-side flag is reported, otherwise the low-side one.
        if (hasDevice)
        {
            return calibratedHigh;
        }
        return calibratedLow;
    }
    public static string FormatSerialKey(string a)
    {
        // Only the first 16 characters are used, as four groups of 4 joined by the separator, and
        // anything longer is dropped. Example: "ABCDEFGHIJKLMNOPQR" gives "ABCD", "EFGH", "IJKL",
        // "MNOP" with separators between them.
        if (!string.IsNullOrEmpty(a) && a.Length >= 16)
        {
            return a.Substring(0, 4) + StringTable.Lookup(1231842603) + a.Substring(4, 4) + StringTable.Lookup(1231842603) + a.Substring(8, 4) + StringTable.Lookup(1231842603) + a.Substring(12, 4);
        }
        return string.Empty;
    }
    public string GetSerialKey()
    {
        // When disconnected, the stored key is cleared for good, not just hidden, so it is gone
        // even after reconnecting until something stores it again.
        if (!connected)
        {
            lastError = string.Empty;
        }
        return FormatSerialKey(lastError);
    }
    public string GetSerialSuffix(bool a)
    {
        string text = string.Empty;
        // Returns the last 5 characters of lastError when a is true, or of modelCode when a is
        // false. Only done while connected and the source holds at least 16 characters; otherwise
        // the result is empty.
        if (connected)
        {
            if (a)
            {
                if (!string.IsNullOrEmpty(lastError) && lastError.Length >= 16)
                {
                    text = lastError.Substring(lastError.Length - 5);
                }
            }
            else if (!string.IsNullOrEmpty(modelCode) && modelCode.Length >= 16)
            {
                text = modelCode.Substring(modelCode.Length - 5);
            }
        }
        return text;
    }
    public byte GetStatusFlags()
    {
        return channelIndex;
    }
    public bool CheckUpdateNeeded()
    {
        if (!isSuspended && IsWideband())
        {
            // Base mask 224 needs the three top bits of channelIndex. At most one extra bit is
            // added: 16 for a 4G+ add-on, 8 for a 6G+ add-on (both need firmware 3.36 or newer),
            // otherwise 4 when firmware is 3.45 or newer.
            byte b = 224;
            if (secondaryModel == ChartMath.DeviceModel.MODEL_4G_PLUS && IsFirmwareAtLeast(3.36))
            {
                b |= 16;
            }
            else if (secondaryModel == ChartMath.DeviceModel.MODEL_6G_PLUS && IsFirmwareAtLeast(3.36))
            {
                b |= 8;
            }
            else if (IsFirmwareAtLeast(3.45))
            {
                b |= 4;
            }
            // True when any required bit is missing. Example: b = 228 with channelIndex 224 gives
            // 224 != 228, so true; channelIndex 228 gives false. Because the outer test requires
            // !isSuspended, the next call after a true result takes the else branch and resets it
            // to false.
            isSuspended = (channelIndex & b) != b;
        }
        else
        {
            isSuspended = false;
        }
        return isSuspended;
    }
    public bool TryHandshake(byte[] a, byte[] b)
    {
        // a must be exactly 10 bytes and b exactly 8; any other length returns false without
        // sending anything.
        bool ok = a.Length == 10 && b.Length == 8;
        int slot = -1;
        try
        {
            if (ok)
            {
                // The key is derived from a[1]. Example: a[1] = 90 gives mask 90 ^ 85 = 15, and
                // each byte of a is XORed with 15. The caller's array is decoded in place.
                byte mask = (byte)(a[1] ^ 85);
                for (int i = 0; i < a.Length; i++)
                {
                    a[i] ^= mask;
                }
                ok = (a[1] == 85);
                if (ok)
                {
                    slot = (a[0] & 7);
                    ok = (slot >= 0 && slot <= 7);
                }
                if (ok)
                {
                    var crc = new Crc16Calculator(ChecksumSeed.Default);
                    // The low byte of a CRC-16 over all ten decoded bytes must equal the mask
                    // derived above.
                    ok = ((crc.ComputeChecksum(a) & 255) == mask);
                }
                byte[] block = new byte[8];
                if (ok)
                {
                    // The 8 decoded bytes after the first two become the block that
                    // SendHandshakeReply combines with handshakeKey.
                    for (int j = 2; j < a.Length; j++)
                    {
                        block[j - 2] = a[j];
                    }
                }
                if (ok)
                {
                    // The request carries slot + 1 as a character, so slots 0–7 go out as
                    // character codes 1–8.
                    SendMessage(StringTable.Lookup(1231895525) + Convert.ToChar(slot + 1));
                    // Cleared first so that only a key arriving after this request ends the wait.
                    handshakeKey = null;
                    int reads = 0;
                    // Polls every 100 ms. The loop gives up after the 51st read, roughly 5.1
                    // seconds plus read time, and then returns false.
                    while (handshakeKey == null)
                    {
                        string text = string.Empty;
                        Thread.Sleep(100);
                        ReadResponse(true, out text);
                        reads++;
                        if (reads > 50)
                        {
                            ok = false;
                            break;
                        }
                    }
                }
                if (ok)
                {
                    ok = SendHandshakeReply(slot, block);
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, including one thrown while reading, is logged and turns into a false
            // result.
            WriteLog(ex.ToString(), true);
            ok = false;
        }
        return ok;
    }
    private bool SendHandshakeReply(int a, byte[] b)
    {
        bool ok = true;
        try
        {
            // Block length is rechecked because this method can be reached with any array.
            ok = b != null && b.Length == 8;
            if (ok)
            {
                // One random byte picks the XOR key that masks the body of this reply.
                byte[] nonceBytes = new byte[1];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(nonceBytes);
                }
                byte nonce = nonceBytes[0];
                byte slot = Convert.ToByte(a);
                var crc = new Crc16Calculator(ChecksumSeed.Default);
                // CRC-16 over the 8-byte block, sent as two characters, low byte first. Example:
                // 0x1234 goes out as 0x34 then 0x12.
                ushort checksum = crc.ComputeChecksum(b);
                WriteLog(StringTable.Lookup(1231895531) + slot.ToString() + StringTable.Lookup(1231895514) + nonce.ToString(StringTable.Lookup(1231837187)) + StringTable.Lookup(1231895502) + checksum.ToString(StringTable.Lookup(1231852856)), true);
                // Unlike the request, the reply carries the raw slot value 0–7 rather than slot +
                // 1.
                string body = StringTable.Lookup(1231893555) + Convert.ToChar(slot).ToString();
                for (int i = 0; i < 8; i++)
                {
                    // Each block byte is XORed with the matching handshakeKey byte. A key shorter
                    // than 8 bytes throws here; the catch below turns that into false.
                    body += Convert.ToChar(b[i] ^ handshakeKey[i]).ToString();
                }
                string message = StringTable.Lookup(1231893563)
                    + Convert.ToChar((byte)(255 & checksum)).ToString()
                    + Convert.ToChar((byte)(255 & checksum >> 8)).ToString()
                    + Convert.ToChar((byte)(nonce ^ 85)).ToString();
                for (int j = 0; j < body.Length; j++)
                {
                    // Convert.ToByte throws OverflowException for any character above 255. Such a
                    // failure is caught below and reported as false.
                    byte value = Convert.ToByte(body[j]);
                    message += Convert.ToChar(value ^ nonce).ToString();
                }
                SendMessage(message);
            }
        }
        catch (Exception ex)
        {
            WriteLog(ex.ToString(), true);
            ok = false;
        }
        return ok;
    }
    public bool QueryBoolFeature()
    {
        object[] array = new object[] {
            this
        };
        // The call goes through ResourceLoader with this session as the only argument. A return
        // value that is not a bool throws InvalidCastException.
        return (bool)ResourceLoader.GetInstance().Invoke(ResourceLoader.OpenResourceStream(), ">BP+5E,fp%", array);
    }
    public string QueryStringFeature()
    {
        object[] array = new object[] {
            this
        };
        // Same path as QueryBoolFeature with a different key. A non-string result throws
        // InvalidCastException, while null passes through.
        return (string)ResourceLoader.GetInstance().Invoke(ResourceLoader.OpenResourceStream(), "8Tf3#E,fou", array);
    }
    public string GetSecondarySerialKey()
    {
        // Like GetSerialKey: when disconnected, modelCode is cleared for good before formatting.
        if (!connected)
        {
            modelCode = string.Empty;
        }
        return FormatSerialKey(modelCode);
    }
    public void SetSecondarySerialKey(string a)
    {
        modelCode = a;
    }
    public DeviceSession GetParentDevice()
    {
        return companion;
    }
    public void SetParentDevice(DeviceSession a)
    {
        companion = a;
    }
    public bool IsEnabled()
    {
        return enabled;
    }
    public void SetEnabled(bool a)
    {
        // Acts only on a real change. Enabling sends max-hold. Disabling sends a reset only when a
        // hold mode is active.
        if (a != enabled)
        {
            if (a)
            {
                SendMaxHold();
            }
            else if (holdMode != ChartMath.HoldMode.NONE)
            {
                SendReset();
            }
        }
        // Stored after the command is sent, so while SendMaxHold or SendReset runs, enabled still
        // holds the old value.
        enabled = a;
    }
}
