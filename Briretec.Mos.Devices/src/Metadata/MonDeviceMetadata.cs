/*
 * Declares fixed property tables for the IEC 60870/104, Modbus, OPC UA, SNMP and one further
 * device family. Each dictionary maps a property name to a MonObjectPropertyMetadata built from a
 * boolean flag and a MonGuiEditorOptions value, and each List<string> gives property names in a
 * set sequence. The two kinds are linked only by the name strings, so a key and its entry in an
 * order list must be spelled identically, whether it comes from a Prop constant or a literal such
 * as "MaxQueueSize". The static initializer fills every field once, in declaration order, when the
 * class is first touched, and no field reads another field of this class.
 */
using System.Collections.Generic; 
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Devices.Modbus;

namespace Briretec.Mos.Devices.Metadata
{
    /// <summary>
    /// The class has only public static readonly fields and no methods. readonly fixes each
    /// reference, but the Dictionary and List contents stay mutable and are shared by every caller,
    /// so an Add or Remove made anywhere is seen everywhere. Dictionary enumeration order is not
    /// guaranteed, so display sequences live in the separate List&lt;string&gt; fields, where the
    /// index is the order. In every dictionary here, the entries whose first constructor argument
    /// is true come before those that pass false.
    /// </summary>
    public static class MonDeviceMetadata
    {
        /// <summary>
        /// Connection parameters (host, port, the T0–T3, K and W values, request timeout) and the
        /// four SSL-related keys pass true; the last three, SubDeviceTypes, OperationMode and
        /// WriteHandling, pass false. The collection initializer calls Add, so a repeated key,
        /// including two different constants that hold the same string, throws ArgumentException
        /// during type initialization, and every later access to MonDeviceMetadata then fails with
        /// TypeInitializationException. The SslVerificationMode entry is the only one in the class
        /// that sets CustomItems, assigned from MonObjectMetadata.SslThreeOptions by an object
        /// initializer after the constructor runs.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> Iec104PrimaryProperties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { MonIec104Device.PropHost, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec104Device.PropPort, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec104Device.PropT0, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec104Device.PropT1, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec104Device.PropT2, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec104Device.PropT3, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec104Device.PropK, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec104Device.PropW, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec104Device.PropRequestTimeout, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },            
            { "UseSsl", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonObjectMetadata.PropSslVerificationMode, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) { CustomItems = MonObjectMetadata.SslThreeOptions } },
            { MonObjectMetadata.PropCustomCaCertificate, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonObjectMetadata.PropClientCertificate, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            
            { MonDevice.PropSubDeviceTypes, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
            { MonDevice.PropOperationMode, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
            { MonDevice.PropWriteHandling, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
        };

        /// <summary>
        /// Gives the display sequence for the IEC 60870 family. It begins with "ID" and "Enabled",
        /// which are keys in no dictionary here. It then interleaves names from
        /// Iec104PrimaryProperties, Iec60870Properties, Iec60870PrimaryProperties and Priority from
        /// Iec60870SubProperties, instead of grouping them by table. Because this is a List, a
        /// duplicate name would not throw. Adding a property means inserting its name at the wanted
        /// index here and also adding it to the matching dictionary.
        /// </summary>
        public static readonly List<string> FullIec60870PPropertiesOrder = new List<string>
        {
            "ID",
            "Enabled",
            "CommonAddress",
            MonDevice.PropPriority,
            MonIec104Device.PropHost,
            MonIec104Device.PropPort,
            MonDevice.PropDeviceTimeZone,
            MonIec60870PDevice.PropEnableReads,
            MonIec60870PDevice.PropCommandWaitTime,
            "MaxQueueSize",
            MonIec104Device.PropT0,
            MonIec104Device.PropT1,
            MonIec104Device.PropT2,
            MonIec104Device.PropT3,
            MonIec104Device.PropK,
            MonIec104Device.PropW,
            "MaxASDUSize",
            MonIec104Device.PropRequestTimeout,
            "OriginatorAddress",
            MonIec104Device.PropSizeOfIOA,
            MonIec104Device.PropSizeOfCOT,
            "SizeOfCA",
            "TimeSyncInitialization",
            "GIInitialization",
            "CIInitialization",
            "TimeSyncMode",
            MonIec60870PDevice.PropTimeSyncInterval,
            "GIMode",
            "GIInterval",
            "CIMode",
            "CIInterval",
            MonIec60870PDevice.PropTestMode,
            MonIec60870PDevice.PropTestInterval,
            "UseSsl",
            MonObjectMetadata.PropSslVerificationMode,
            MonObjectMetadata.PropCustomCaCertificate,
            MonObjectMetadata.PropClientCertificate,
            MonDevice.PropActionAfterCommLost,
            MonIec60870PDevice.PropWriteMode,
            MonIec60870PDevice.PropPollingMode,
            MonDevice.PropSubDevices,
            MonDevice.PropSubDeviceTypes,
            MonDevice.PropWritesPerOneLoop,
            MonDevice.PropReadsPerOneLoop,
            "InterRequestDelay",
            MonDevice.PropOperationMode,
            MonDevice.PropWriteHandling,
            MonDevice.PropDiscardOldest,
        };
        
        /// <summary>
        /// Holds protocol-level settings for IEC 60870 devices, split by blank lines into three
        /// initialization flags and then mode/interval pairs for time sync, GI, CI and test, where
        /// each mode key is directly followed by its interval key. DeviceTimeZone is one of the
        /// only two entries in the class that use MonGuiEditorOptions.Combobox, and both set
        /// IgnoreCustomEditorInConfigurationServiceWorkaround to true. The seven entries at the end
        /// pass false: the two per-loop counts, InterRequestDelay, request timeout, DiscardOldest,
        /// write mode and polling mode.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> Iec60870Properties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { "CommonAddress", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonDevice.PropDeviceTimeZone, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Combobox)
            {
                IgnoreCustomEditorInConfigurationServiceWorkaround = true
            } },
            { MonIec60870PDevice.PropEnableReads, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec60870PDevice.PropCommandWaitTime, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },

            { "TimeSyncInitialization", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "GIInitialization", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "CIInitialization", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },

            { "TimeSyncMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec60870PDevice.PropTimeSyncInterval, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },

            { "GIMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "GIInterval", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },

            { "CIMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "CIInterval", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },

            { MonIec60870PDevice.PropTestMode, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec60870PDevice.PropTestInterval, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },

            { MonDevice.PropWritesPerOneLoop, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { MonDevice.PropReadsPerOneLoop, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { "InterRequestDelay", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { MonDevice.PropRequestTimeout, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { MonDevice.PropDiscardOldest, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
             { MonObjectMetadata.PropWriteMode, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
             { MonObjectMetadata.PropPollingMode, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },

        };
        
        /// <summary>
        /// Holds six framing settings, all passing true: the queue and ASDU sizes, the originator
        /// address, and the field sizes SizeOfIOA, SizeOfCOT and SizeOfCA. Four of the six keys are
        /// literals and match only names spelled exactly that way under the default case-sensitive
        /// ordinal comparer, so "SizeOfCA" and "sizeOfCA" would be different keys. The same
        /// literals appear in FullIec60870PPropertiesOrder, so renaming one means changing both
        /// places.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> Iec60870PrimaryProperties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { "MaxQueueSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "MaxASDUSize", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "OriginatorAddress", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec104Device.PropSizeOfIOA, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonIec104Device.PropSizeOfCOT, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "SizeOfCA", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
        };
        
        /// <summary>
        /// Sub-device table with two entries: Priority passes true and SubDeviceTypes passes false.
        /// Priority is also a key in ModbusSubProperties, where it passes true, and in
        /// OpcUaSubProperties, where it passes false. Each table therefore sets the flag for a name
        /// on its own, and editing one table leaves the same name in the others unchanged.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> Iec60870SubProperties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { MonDevice.PropPriority, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonDevice.PropSubDeviceTypes, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
        };

        /// <summary>
        /// Slave id, request timeout, the four block sizes, the function 05/06 choices, the write
        /// bitmask and the byte, word, bit and string ordering switches all pass true;
        /// UseZeroBasedAddressing and CodePage pass false. The twelve entries from
        /// OutputCoilsBlockSize to SwapBytesInString appear in FullModbusPropertiesOrder in the
        /// same relative order as here. RequestTimeout passes true here but false in
        /// ModbusSubProperties.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> ModbusBaseProperties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { MonModbusBaseDevice.PropSlaveId, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonDevice.PropRequestTimeout, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropOutputCoilsBlockSize, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropInputCoilsBlockSize, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropInternalRegistersBlockSize, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropHoldingRegistersBlockSize, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropUseFunction06ForSingleRegisterWrites, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropUseFunction05ForSingleCoilWrites, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropUseWriteBitmask, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropUseBigEndianByteOrder, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropFirstWordLowIn32Bit, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropFirstDwordLowIn64Bit, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropReverseBitOrdering, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropSwapBytesInString, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusBaseDevice.PropUseZeroBasedAddressing, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { MonDevice.PropCodePage, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
        };

        /// <summary>
        /// Holds three entries: OperationMode and Retries pass true and WriteHandling passes false.
        /// These keys come from MonModbusBaseDevice and MonDevice constants, so they match only
        /// where other tables and order lists use the same strings. Retries is also a key in
        /// SnmpProperties, where it passes true as well.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> ModbusPrimaryProperties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { MonModbusBaseDevice.PropOperationMode, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonDevice.PropRetries, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            
            { MonModbusBaseDevice.PropWriteHandling, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
        };

        /// <summary>
        /// Serial-line parameters (COM id, transmission mode, baud rate, parity, data bits, stop
        /// bits) all pass true; SubDeviceTypes passes false. "NumberOfDataBits" is a literal while
        /// its neighbours use MonModbusSerialDevice constants. It has to match the identical
        /// literal in FullModbusPropertiesOrder character for character, because nothing checks
        /// that the two agree.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> ModbusSerialProperties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { MonModbusSerialDevice.PropComId, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusSerialDevice.PropTransmissionMode, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },

            { MonModbusSerialDevice.PropBaudRate, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusSerialDevice.PropParity, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "NumberOfDataBits", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusSerialDevice.PropStopBits, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            
            { MonDevice.PropSubDeviceTypes, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
        };
        
        /// <summary>
        /// Priority passes true, while RequestTimeout and SubDeviceTypes pass false. RequestTimeout
        /// therefore has a different flag here than in ModbusBaseProperties, where it passes true.
        /// The result depends on which of the two tables is consulted for that name.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> ModbusSubProperties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { MonDevice.PropPriority, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonDevice.PropRequestTimeout, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { MonDevice.PropSubDeviceTypes, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
        };

        /// <summary>
        /// Blank lines split the entries into subscription settings, update mode and timestamp
        /// choice, per-item sampling, queue and deadband settings, and the two batch sizes; all of
        /// these pass true. Only SubDeviceTypes and InterRequestDelay pass false. The sixteen true
        /// entries, from PublishingInterval to ItemsPerWrite, appear as one unbroken run in
        /// FullOpcUaPropertiesOrder in the same order as here.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> OpcUaDeviceProperties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { MonOpcUaDevice.PropPublishingInterval, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropMaxNotificationsPerPublish, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropKeepAliveCount, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropSubscriptionPriority, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropLifetimeCount, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropReapplyingChanges, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },

            { MonOpcUaDevice.PropUpdateMode, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropUsedTimestamp, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
           
            { MonOpcUaDevice.PropSampleInterval, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropQueueSize, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropDiscardOldest, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropDeadbandType, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropDeadbandValue, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropDataChangeTrigger, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },

            { MonOpcUaDevice.PropItemsPerRequest, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropItemsPerWrite, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },

            { MonDevice.PropSubDeviceTypes, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
            
            { "InterRequestDelay", new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
        };
        
        /// <summary>
        /// Endpoint, security policy, timeouts and intervals, authentication and certificate
        /// settings all pass true; only SubDeviceTypes passes false. Password is the second entry
        /// in the class that uses Combobox together with
        /// IgnoreCustomEditorInConfigurationServiceWorkaround = true. In FullOpcUaPropertiesOrder
        /// these entries appear in three separate runs: endpoint and security first, the timeouts
        /// after the write settings, and authentication and certificates after the device-level
        /// entries.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> OpcUaPrimaryProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { MonOpcUaDevice.PropEndpointUrl, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropSecurityPolicy, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "SecurityPolicyMode", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropConnectionTimeout, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropSessionTimeout, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropChannelRenewalTimeout, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropWatchdogInterval, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropReconnectInterval, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropRequestTimeout, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropAuthenticationMode, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropUsername, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropPassword, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.Combobox)
            {
                IgnoreCustomEditorInConfigurationServiceWorkaround = true
            } },
            { MonOpcUaDevice.PropSecurityCertificate, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropCertificates, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonOpcUaDevice.PropCertificateVerificationMode, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },

            { MonDevice.PropSubDeviceTypes, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
         };
        
        /// <summary>
        /// Gives the OPC UA display sequence, starting with "ID" and "Enabled" and ending with
        /// Priority. It also names PollingMode, WritesPerOneLoop, WriteMode, ActionAfterCommLost,
        /// SubDevices and ReadsPerOneLoop, which are keys in no OPC UA dictionary. A name can
        /// therefore be placed in this sequence without having a metadata entry, and a dictionary
        /// lookup for such a name finds nothing.
        /// </summary>
        public static readonly List<string> FullOpcUaPropertiesOrder =  new List<string>
        {
            "ID",
            "Enabled",

            MonOpcUaDevice.PropEndpointUrl,
            MonOpcUaDevice.PropSecurityPolicy,
            "SecurityPolicyMode",

            MonOpcUaDevice.PropPollingMode,
            MonOpcUaDevice.PropWritesPerOneLoop,
            MonOpcUaDevice.PropWriteMode,
            MonOpcUaDevice.PropConnectionTimeout,
            MonOpcUaDevice.PropSessionTimeout,
            MonOpcUaDevice.PropChannelRenewalTimeout,
            MonOpcUaDevice.PropWatchdogInterval,
            MonOpcUaDevice.PropReconnectInterval,
            MonOpcUaDevice.PropRequestTimeout,
            MonOpcUaDevice.PropPublishingInterval,
            MonOpcUaDevice.PropMaxNotificationsPerPublish,
            MonOpcUaDevice.PropKeepAliveCount,
            MonOpcUaDevice.PropSubscriptionPriority,
            MonOpcUaDevice.PropLifetimeCount,
            MonOpcUaDevice.PropReapplyingChanges,
            MonOpcUaDevice.PropUpdateMode,
            MonOpcUaDevice.PropUsedTimestamp,
            MonOpcUaDevice.PropSampleInterval,
            MonOpcUaDevice.PropQueueSize,
            MonOpcUaDevice.PropDiscardOldest,
            MonOpcUaDevice.PropDeadbandType,
            MonOpcUaDevice.PropDeadbandValue,
            MonOpcUaDevice.PropDataChangeTrigger,
            MonOpcUaDevice.PropItemsPerRequest,
            MonOpcUaDevice.PropItemsPerWrite,
            MonOpcUaDevice.PropAuthenticationMode,
            MonOpcUaDevice.PropUsername,
            MonOpcUaDevice.PropPassword,
            MonOpcUaDevice.PropSecurityCertificate,
            MonOpcUaDevice.PropCertificates,
            MonOpcUaDevice.PropCertificateVerificationMode,

            MonDevice.PropActionAfterCommLost,
            MonDevice.PropSubDeviceTypes,
            MonDevice.PropSubDevices,
            MonDevice.PropReadsPerOneLoop,
            "InterRequestDelay",
            MonDevice.PropPriority,
        };
        
        /// <summary>
        /// This is the only dictionary in the class in which every entry passes false. Priority,
        /// which passes true in the IEC 60870 and Modbus sub-device tables, passes false here.
        /// RequestTimeout and SubDeviceTypes also pass false, as they do in ModbusSubProperties.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> OpcUaSubProperties = new Dictionary<string, MonObjectPropertyMetadata>()
        {
            { MonDevice.PropPriority, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
            { MonDevice.PropRequestTimeout, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
            { MonDevice.PropSubDeviceTypes, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
        };
        
        
        /// <summary>
        /// Host, rack, slot, port, connection type, maximum PDU size and the connection and request
        /// timeouts pass true; SubDeviceTypes and CodePage pass false. Every key here also appears
        /// in SiemensPropertiesOrder in the same relative order, so a new entry should be placed in
        /// both to keep the two aligned.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> SiemensProperties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { MonSiemensDevice.PropHost, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonSiemensDevice.PropRack, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonSiemensDevice.PropSlot, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonSiemensDevice.PropPort, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonSiemensDevice.PropConnectionType, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonSiemensDevice.PropMaxPduSize, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonDevice.PropConnectionTimeout, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonDevice.PropRequestTimeout, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            
            { MonDevice.PropSubDeviceTypes, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
            { MonDevice.PropCodePage, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None) },
        };

        /// <summary>
        /// Starts with "ID" and "Enabled", then the connection entries in dictionary order, then
        /// polling and write settings, timeouts and InterRequestDelay, and ends with CodePage.
        /// PollingMode, WritesPerOneLoop, WriteMode, InterRequestDelay, ActionAfterCommLost,
        /// SubDevices and ReadsPerOneLoop are names in this sequence that have no key in
        /// SiemensProperties.
        /// </summary>
        public static readonly List<string> SiemensPropertiesOrder = new List<string>
        {
            "ID",
            "Enabled",
            MonSiemensDevice.PropHost,
            MonSiemensDevice.PropRack,
            MonSiemensDevice.PropSlot,
            MonSiemensDevice.PropPort,
            MonSiemensDevice.PropConnectionType,
            MonSiemensDevice.PropMaxPduSize,
            MonObjectMetadata.PropPollingMode,
            MonSiemensDevice.PropWritesPerOneLoop,
            MonSiemensDevice.PropWriteMode,
            MonDevice.PropConnectionTimeout,
            MonDevice.PropRequestTimeout,
            "InterRequestDelay",
            MonDevice.PropActionAfterCommLost,
            MonDevice.PropSubDeviceTypes,
            MonDevice.PropSubDevices,
            MonDevice.PropReadsPerOneLoop,
            MonDevice.PropCodePage
        };
        
        /// <summary>
        /// Host, port, community, the two batch sizes, version, retries and request timeout pass
        /// true; SubDeviceTypes passes false. The first six keys appear in SnmpPropertiesOrder in
        /// the same order directly after "ID" and "Enabled". Retries and RequestTimeout follow
        /// later, after InterRequestDelay.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> SnmpProperties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { MonSnmpDevice.PropHost, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonSnmpDevice.PropPort, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonSnmpDevice.PropCommunity, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonSnmpDevice.PropItemsPerRequest, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonSnmpDevice.PropItemsPerWrite, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonSnmpDevice.PropVersion, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonDevice.PropRetries, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonDevice.PropRequestTimeout, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            
            { MonDevice.PropSubDeviceTypes, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
        };
        
        /// <summary>
        /// Gives the SNMP display sequence. Blank lines separate the connection group, the
        /// polling/write/timing group and the sub-device group. Keys from SnmpProperties are placed
        /// among names that have no entry in that table, such as PollingMode, WriteMode,
        /// InterRequestDelay, ActionAfterCommLost, SubDevices and ReadsPerOneLoop.
        /// </summary>
        public static readonly List<string> SnmpPropertiesOrder =  new List<string>
        {
            "ID",
            "Enabled",
            MonSnmpDevice.PropHost,
            MonSnmpDevice.PropPort,
            MonSnmpDevice.PropCommunity,
            MonSnmpDevice.PropItemsPerRequest,
            MonSnmpDevice.PropItemsPerWrite,
            MonSnmpDevice.PropVersion,
            
            MonObjectMetadata.PropPollingMode,
            MonSnmpDevice.PropWritesPerOneLoop,
            MonSnmpDevice.PropWriteMode,
            "InterRequestDelay",
            MonDevice.PropRetries,
            MonDevice.PropRequestTimeout,

            MonDevice.PropActionAfterCommLost,
            MonDevice.PropSubDeviceTypes,
            MonDevice.PropSubDevices,
            MonDevice.PropReadsPerOneLoop,
        };
        
        /// <summary>
        /// Host, port, transport, socket-close flag, transaction threshold, connection timeout and
        /// "MaxConnectionIdleInterval" pass true; SubDeviceTypes passes false. The idle-interval
        /// key is a literal that must match the identical literal in FullModbusPropertiesOrder. In
        /// that order list the transaction threshold is named through a MonModbusBaseDevice
        /// constant, not the MonModbusTcpDevice one used here.
        /// </summary>
        public static readonly Dictionary<string, MonObjectPropertyMetadata> ModbusTcpProperties = new Dictionary<string, MonObjectPropertyMetadata>
        {
            { MonModbusTcpDevice.PropHost, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonModbusTcpDevice.PropPort, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None ) },
            { MonModbusTcpDevice.PropTransport, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusTcpDevice.PropCloseTcpSocket, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonModbusTcpDevice.PropTransactionThreshold, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { MonDevice.PropConnectionTimeout, new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            { "MaxConnectionIdleInterval", new MonObjectPropertyMetadata(true, MonGuiEditorOptions.None) },
            
            { MonDevice.PropSubDeviceTypes, new MonObjectPropertyMetadata(false, MonGuiEditorOptions.None ) },
        };
        
        /// <summary>
        /// A single sequence serves both serial and TCP Modbus devices: after "ID" and "Enabled"
        /// come slave id and the serial-line group, then Priority, then the TCP group, then the
        /// shared settings from ModbusBaseProperties and ModbusPrimaryProperties. Each table
        /// contributes only the names it holds, so a device that has no entry for a name finds
        /// nothing when it looks that name up in the dictionaries. SubDevices comes before
        /// SubDeviceTypes here, the reverse of FullOpcUaPropertiesOrder.
        /// </summary>
        public static readonly List<string> FullModbusPropertiesOrder = new List<string>
        {
            "ID",
            "Enabled",
            
            MonModbusSerialDevice.PropSlaveId,
            MonModbusSerialDevice.PropComId,
         
            MonModbusSerialDevice.PropTransmissionMode,
            MonModbusSerialDevice.PropBaudRate,
            MonModbusSerialDevice.PropParity,
            "NumberOfDataBits",
            MonModbusSerialDevice.PropStopBits,
            
            MonDevice.PropPriority,

            MonModbusTcpDevice.PropHost,
            MonModbusTcpDevice.PropPort,
            MonModbusTcpDevice.PropTransport,
            MonModbusTcpDevice.PropCloseTcpSocket,
      
            MonModbusBaseDevice.PropOperationMode,
            MonModbusBaseDevice.PropTransactionThreshold,
            MonModbusBaseDevice.PropUseZeroBasedAddressing,
            MonObjectMetadata.PropPollingMode,
            MonModbusBaseDevice.PropWritesPerOneLoop,
            MonModbusBaseDevice.PropWriteMode,
            "InterRequestDelay",
            MonDevice.PropRetries,
            MonDevice.PropRequestTimeout,
            MonDevice.PropConnectionTimeout,
            "MaxConnectionIdleInterval",
            MonModbusBaseDevice.PropOutputCoilsBlockSize,
            MonModbusBaseDevice.PropInputCoilsBlockSize,
            MonModbusBaseDevice.PropInternalRegistersBlockSize,
            MonModbusBaseDevice.PropHoldingRegistersBlockSize,
            MonModbusBaseDevice.PropUseFunction06ForSingleRegisterWrites,
            MonModbusBaseDevice.PropUseFunction05ForSingleCoilWrites,
            MonModbusBaseDevice.PropUseWriteBitmask,
            MonModbusBaseDevice.PropUseBigEndianByteOrder,
            MonModbusBaseDevice.PropFirstWordLowIn32Bit,
            MonModbusBaseDevice.PropFirstDwordLowIn64Bit,
            MonModbusBaseDevice.PropReverseBitOrdering,
            MonModbusBaseDevice.PropSwapBytesInString,
            
            MonDevice.PropActionAfterCommLost,
            MonModbusBaseDevice.PropWriteHandling,
            MonDevice.PropCodePage,
            
            MonDevice.PropSubDevices,
            MonDevice.PropSubDeviceTypes,
            MonDevice.PropReadsPerOneLoop,
        };
    }
}
