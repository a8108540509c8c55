using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Briretec.Mos.Core.Converters.BooleanInversion;
using Briretec.Mos.Core.Converters.Divider;
using Briretec.Mos.Core.Converters.Scaling;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Method;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Json
{
    /// <summary>
    /// Универсальный JSON TypeBinder (аккумулятор), содержащий соответствия
    /// для всех известных слою Mos.Core классов и структур
    /// </summary>
    public class MonJsonTypeBinder : ISerializationBinder
    {
        /// <summary>
        /// Core library simple names used by BindToType when a name written on one runtime fails to
        /// resolve on the other. The swap is a plain string replace, so these must match the
        /// assembly names exactly.
        /// </summary>
        private const string NET_FRAMEWORK_COR_LIB = "mscorlib";
        private const string NET_CORE_CORE_LIB = "System.Private.CoreLib";

        #region Маркеры

        /// <summary>
        /// Маркер используется при сериализации для внутренних классов MOS в свойстве $type
        /// вместо названия и версии сборки
        /// </summary>
        public const string BRIRETEC_ASSEMBLY_MARKER = "*";

        /// <summary>
        /// Постфикс прототипа. Для всех классов, имплементирующих интерфейс
        /// IMonObject c прототипом IMonObjectPrototype  имеем
        ///    "instance type name" + PROTOTYPE_POSTFIX = "prototype type name"
        /// </summary>
        public const string PROTOTYPE_POSTFIX = "Prot";

        /// <summary>
        /// Постфикс массива (для всех).
        /// </summary>
        public const string ARRAY_POSTFIX = "[]";

        /// <summary>
        /// Префикс интерфейса.
        /// </summary>
        public const string INTERFACE_PREFIX = "i";

        /// <summary>
        /// Постфикс прототипа.
        /// </summary>
        public const string PrototypePostfix = "_prot";

        /// <summary>
        /// Постфикс массива (для всех).
        /// Например у "TimeSeries" массив "TimeSeries[]", а у "Jvp" массив "Jvp[]"
        /// </summary>
        public const string ArrayPostfix = "[]";

        #endregion

        #region DotNet типы

        /// <summary>
        /// These keywords are used only as prefixes for primitive array short names. For example,
        /// "int" + ARRAY_POSTFIX gives "int[]", bound to int[]. Single primitive values get no
        /// entry in the map.
        /// </summary>
        private const string DOT_NET_INT = "int";
        private const string DOT_NET_LONG = "long";
        private const string DOT_NET_BYTE = "byte";
        private const string DOT_NET_SBYTE = "sbyte";
        private const string DOT_NET_USHORT = "ushort";
        private const string DOT_NET_UINT = "uint";
        private const string DOT_NET_ULONG = "ulong";
        private const string DOT_NET_DECIMAL = "decimal";
        private const string DOT_NET_DOUBLE = "double";
        private const string DOT_NET_FLOAT = "float";
        private const string DOT_NET_SHORT = "short";

        #endregion

        #region Типы Briretec

        /// <summary>
        /// Transaction descriptor type short name
        /// </summary>
        public const string TRANS_DESCR_TYPE_SHORT_NAME = "TD";

        /// <summary>
        /// Transaction descriptor array type short name
        /// </summary>
        public const string TRANS_DESCR_ARRAY_TYPE_SHORT_NAME = "TD[]";

        /// <summary>
        /// Method Caller Info type short name
        /// </summary>
        public const string METHOD_CALLER_TYPE_SHORT_NAME = "M-Caller";

        /// <summary>
        /// Method Caller Info array type short name
        /// </summary>
        public const string METHOD_CALLER_ARRAY_TYPE_SHORT_NAME = "M-Caller[]";

        /// <summary>
        /// Property Caller Info type short name
        /// </summary>
        public const string PROP_CALLER_TYPE_SHORT_NAME = "P-Caller";

        /// <summary>
        /// Property Caller Info array type short name
        /// </summary>
        public const string PROP_CALLER_ARRAY_TYPE_SHORT_NAME = "P-Caller[]";

        /// <summary>
        /// Strong path type short name
        /// </summary>
        public const string STRONG_PATH_TYPE_SHORT_NAME = "SPath";

        /// <summary>
        /// Strong path array type short name
        /// </summary>
        public const string STRONG_PATH_ARRAY_TYPE_SHORT_NAME = "SPath[]";

        /// <summary>
        /// Text object id type short name
        /// </summary>
        public const string TEXT_ID_TYPE_SHORT_NAME = "TexId";

        /// <summary>
        /// Text object id array type short name
        /// </summary>
        public const string TEXT_ID_ARRAY_TYPE_SHORT_NAME = "TexId[]";

        /// <summary>
        /// Uid object id type short name
        /// </summary>
        public const string UID_ID_TYPE_SHORT_NAME = "UidId";

        /// <summary>
        /// Uid object id array type short name
        /// </summary>
        public const string UID_ID_ARRAY_TYPE_SHORT_NAME = "UidId[]";

        /// <summary>
        /// Thumbprint object id type short name
        /// </summary>
        public const string THUMBPRINT_ID_TYPE_SHORT_NAME = "ThuId";

        /// <summary>
        /// Thumbprint object id array type short name
        /// </summary>
        public const string THUMBPRINT_ID_ARRAY_TYPE_SHORT_NAME = "ThuId[]";

        /// <summary>
        /// Method signature type short name
        /// </summary>
        public const string METHOD_SIGNATURE_TYPE_SHORT_NAME = "Sign";

        /// <summary>
        /// IObject prototype type short name
        /// </summary>
        public const string IOBJECT_PROTOTYPE_TYPE_SHORT_NAME = "IOProt";

        /// <summary>
        /// IObject prototype array type short name
        /// </summary>
        public const string IOBJECT_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "IOProt[]";

        /// <summary>
        /// Object stamp type short name
        /// </summary>
        public const string STAMP_TYPE_SHORT_NAME = "Stamp";

        /// <summary>
        /// Object stamp array type short name
        /// </summary>
        public const string STAMP_ARRAY_TYPE_SHORT_NAME = "Stamp[]";

        /// <summary>
        /// MonWeakPath type short name
        /// </summary>
        public const string WEAK_PATH_TYPE_SHORT_NAME = "WPath";

        /// <summary>
        /// MonWeakPathPoint type short name
        /// </summary>
        public const string WEAK_PATH_POINT_TYPE_SHORT_NAME = "WPoint";

        /// <summary>
        /// MonX509Bundle type short name
        /// </summary>
        public const string X509_BUNDLE_SHORT_NAME = "x509bundle";

        /// <summary>
        /// MonTimeSeries type short name
        /// </summary>
        public const string TIME_SERIES_SHORT_NAME = "ts";

        /// <summary>
        /// MonTimeSeriesPrototype type short name
        /// </summary>
        public const string TIME_SERIES_GROUP_SHORT_NAME = "tsg";

        /// <summary>
        /// <see cref="MonTimeSpanBundle"/> type short name
        /// </summary>
        public const string TIME_SPAN_BUNDLE_SHORT_NAME = "timespanb";

        // --------------------------------------------------------
        //  JACKET STANDARD VALUES PROVIDERS (Jvp)
        // --------------------------------------------------------
        private const string JVP_INT = "JvpInt";
        /// <summary>
        /// Jvp short names have no array counterparts in CreateCoreMappings, so an array of any
        /// MonJvp type is written with its full type name and assembly name.
        /// </summary>
        private const string JVP_LONG = "JvpLong";
        private const string JVP_BYTE = "JvpByte";
        private const string JVP_SBYTE = "JvpSByte";
        private const string JVP_USHORT = "JvpUShort";
        private const string JVP_UINT = "JvpUInt";
        private const string JVP_ULONG = "JvpULong";
        private const string JVP_DECIMAL = "JvpDec";
        private const string JVP_DOUBLE = "JvpDouble";
        private const string JVP_FLOAT = "JvpFloat";
        private const string JVP_GUID = "JvpGuid";
        private const string JVP_STRONG_PATH = "JvpSPath";
        private const string JVP_SHORT = "JvpShort";

        // --------------------------------------------------------
        //  TAGS
        // --------------------------------------------------------
        /// <summary>
        /// Tag type short name
        /// </summary>
        public const string TAG_TYPE_SHORT_NAME = "Tag";

        /// <summary>
        /// Tag array type short name
        /// </summary>
        public const string TAG_ARRAY_TYPE_SHORT_NAME = "Tag[]";

        /// <summary>
        /// Tag prototype type short name
        /// </summary>
        public const string TAG_PROTOTYPE_TYPE_SHORT_NAME = "TagProt";

        /// <summary>
        /// Tag prototype array type short name
        /// </summary>
        public const string TAG_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "TagProt[]";

        /// <summary>
        /// Tag group type short name
        /// </summary>
        public const string TAG_GROUP_TYPE_SHORT_NAME = "TagGroup";

        /// <summary>
        /// Tag group array type short name
        /// </summary>
        public const string TAG_GROUP_ARRAY_TYPE_SHORT_NAME = "TagGroup[]";

        /// <summary>
        /// Tag group prototype type short name
        /// </summary>
        public const string TAG_GROUP_PROTOTYPE_TYPE_SHORT_NAME = "TagGroupProt";

        /// <summary>
        /// Tag group prototype type array short name
        /// </summary>
        public const string TAG_GROUP_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "TagGroupProt[]";

        // --------------------------------------------------------
        //  CONVERTERS
        // --------------------------------------------------------
        /// <summary>
        /// MonLinearScaleValueConverter type short name
        /// </summary>
        public const string SCALE_CONVERTER_TYPE_SHORT_NAME = "ScaleConv";

        /// <summary>
        /// MonLinearScaleValueConverter array short name
        /// </summary>
        public const string SCALE_CONVERTER_ARRAY_TYPE_SHORT_NAME = "ScaleConv[]";

        /// <summary>
        /// MonLinearScaleValueConverter prototype type short name
        /// </summary>
        public const string SCALE_CONVERTER_PROTOTYPE_TYPE_SHORT_NAME = "ScaleConvProt";

        /// <summary>
        /// MonLinearScaleValueConverter prototype array short name
        /// </summary>
        public const string SCALE_CONVERTER_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "ScaleConvProt[]";

        /// <summary>
        /// MonDivideValueConverter type short name
        /// </summary>
        public const string DIV_CONVERTER_TYPE_SHORT_NAME = "DivConv";

        /// <summary>
        /// MonDivideValueConverter array short name
        /// </summary>
        public const string DIV_CONVERTER_ARRAY_TYPE_SHORT_NAME = "DivConv[]";

        /// <summary>
        /// MonDivideValueConverter prototype type short name
        /// </summary>
        public const string DIV_CONVERTER_PROTOTYPE_TYPE_SHORT_NAME = "DivConvProt";

        /// <summary>
        /// MonDivideValueConverter prototype array short name
        /// </summary>
        public const string DIV_CONVERTER_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "DivConvProt[]";

        /// <summary>
        /// MonLogicalNotValueConverter type short name
        /// </summary>
        public const string NOT_CONVERTER_TYPE_SHORT_NAME = "NotConv";

        /// <summary>
        /// MonLogicalNotValueConverter array short name
        /// </summary>
        public const string NOT_CONVERTER_ARRAY_TYPE_SHORT_NAME = "NotConv[]";

        /// <summary>
        /// MonLogicalNotValueConverter prototype type short name
        /// </summary>
        public const string NOT_CONVERTER_PROTOTYPE_TYPE_SHORT_NAME = "NotConvProt";

        /// <summary>
        /// MonLogicalNotValueConverter prototype array short name
        /// </summary>
        public const string NOT_CONVERTER_PROTOTYPE_ARRAY_TYPE_SHORT_NAME = "NotConvProt[]";

        // --------------------------------------------------------
        //  SCRIPT OBJECTS
        // --------------------------------------------------------

        /// <summary>
        /// Data trigger short name
        /// </summary>
        public const string DATA_TRIGGER_SHORT_NAME = "datatg";

        /// <summary>
        /// Expression short name
        /// </summary>
        public const string EXPRESSION_SHORT_NAME = "expr";

        /// <summary>
        /// Expression group short name
        /// </summary>
        public const string EXPRESSION_GROUP_SHORT_NAME = "exprg";

        /// <summary>
        /// IExpression trigger short name
        /// </summary>
        public const string IEXPRESSION_TRIGGER_SHORT_NAME = "iexprtg";

        /// <summary>
        /// Linked module short name
        /// </summary>
        public const string EXPRESSION_LINKED_MODULE_SHORT_NAME = "linkmod";

        /// <summary>
        /// Module short name
        /// </summary>
        public const string MODULE_SHORT_NAME = "module";

        /// <summary>
        /// Periodic trigger short name
        /// </summary>
        public const string PERIODIC_TRIGGER_SHORT_NAME = "periodtg";

        // --------------------------------------------------------
        //  METHOD OBJECTS
        // --------------------------------------------------------
        /// <summary>
        /// <see cref="MonMethodInputArgument"/> type short name
        /// </summary>
        public const string METHOD_INPUT_ARGUMENT_SHORT_NAME = "miarg";

        /// <summary>
        /// <see cref="IMonMethodInputArgument"/> type short name
        /// </summary>
        public const string METHOD_IINPUT_ARGUMENT_SHORT_NAME = "imiarg";

        /// <summary>
        /// <see cref="MonMethodOutputArgument"/> type short name
        /// </summary>
        public const string METHOD_OUTPUT_ARGUMENT_SHORT_NAME = "moarg";

        /// <summary>
        /// <see cref="IMonMethodOutputArgument"/> type short name
        /// </summary>
        public const string METHOD_IOUTPUT_ARGUMENT_SHORT_NAME = "imoarg";

        // --------------------------------------------------------
        //  OPCUA OBJECTS
        // --------------------------------------------------------
        /// <summary>
        /// <see cref="MonOpcUaAlias"/> short name
        /// </summary>
        public const string ALIAS_SHORT_NAME = "alias";

        /// <summary>
        /// <see cref="MonLocalClientAccessInfo"/> type short name
        /// </summary>
        public const string LOCAL_CLIENT_ACCESS_INFO = "lacinf";
        #endregion

        /// <summary>
        /// Коллекция типов
        /// </summary>
        private static MonTwoWayDictionary<string, Type> _typeMapping;

        /// <summary>
        /// Создает маппинги, если еще не были созданны и добавляет все дополнительные маппинги.
        /// </summary>
        /// <param name="mappings">Один или несколько маппингов, в дополнение ко встроенным.</param>
        /// <returns>True если были созданны маппинги, false если биндер уже был проинициализирован.</returns>
        public static bool CreateOrNothing(params MonTwoWayDictionary<string, Type>[] mappings)
        {
            // Initialization happens at most once for the static map. A second call returns false
            // and ignores its arguments, so every extra mapping must be passed on the first call.
            if (_typeMapping != null)
                return false;

            // The field is assigned before CreateCoreMappings runs, because that method writes
            // straight into the static field.
            _typeMapping = new MonTwoWayDictionary<string, Type>{

            };
            // Core entries go in before the caller's mappings. Caller keys and types must stay
            // distinct from them on both sides, because BindToName looks up by type and BindToType
            // looks up by name.
            CreateCoreMappings();
            // Extra dictionaries are added in argument order. With no arguments only the core
            // entries exist.
            foreach (var mappingDict in mappings)
            {
                foreach (var mapping in mappingDict)
                {
                    _typeMapping.Add(mapping.Key, mapping.Value);
                }
            }

            return true;

        }

        private static void CreateCoreMappings()
        {

            #region .NET базовые типы

            // On writing, these entries never produce a short name. int[] and the other primitive
            // arrays live in the core library, not in an assembly starting with "Briretec". They
            // take effect only in BindToType, when a document already carries the marker with a
            // name like "int[]".
            _typeMapping.Add(DOT_NET_INT + ARRAY_POSTFIX, typeof(int[]));
            _typeMapping.Add(DOT_NET_LONG + ARRAY_POSTFIX, typeof(long[]));
            _typeMapping.Add(DOT_NET_BYTE + ARRAY_POSTFIX, typeof(byte[]));
            _typeMapping.Add(DOT_NET_SBYTE + ARRAY_POSTFIX, typeof(sbyte[]));
            _typeMapping.Add(DOT_NET_USHORT + ARRAY_POSTFIX, typeof(ushort[]));
            _typeMapping.Add(DOT_NET_UINT + ARRAY_POSTFIX, typeof(uint[]));
            _typeMapping.Add(DOT_NET_ULONG + ARRAY_POSTFIX, typeof(ulong[]));
            _typeMapping.Add(DOT_NET_DECIMAL + ARRAY_POSTFIX, typeof(decimal[]));
            _typeMapping.Add(DOT_NET_DOUBLE + ARRAY_POSTFIX, typeof(double[]));
            _typeMapping.Add(DOT_NET_FLOAT + ARRAY_POSTFIX, typeof(float[]));
            _typeMapping.Add(DOT_NET_SHORT + ARRAY_POSTFIX, typeof(short[]));

            #endregion

            #region Universal elements

            // The short names below are the values written into $type. Renaming one makes every
            // stored document that used the old name unreadable through the marker path.
            _typeMapping.Add(TRANS_DESCR_TYPE_SHORT_NAME, typeof(MonTransactionDescriptor));
            _typeMapping.Add(TRANS_DESCR_ARRAY_TYPE_SHORT_NAME,
                typeof(MonTransactionDescriptor[]));
            _typeMapping.Add(METHOD_CALLER_TYPE_SHORT_NAME, typeof(MonMethodCallerInfo));
            _typeMapping.Add(METHOD_CALLER_ARRAY_TYPE_SHORT_NAME, typeof(MonMethodCallerInfo[]));
            _typeMapping.Add(PROP_CALLER_TYPE_SHORT_NAME, typeof(MonPropertyCallerInfo));
            _typeMapping.Add(PROP_CALLER_ARRAY_TYPE_SHORT_NAME, typeof(MonPropertyCallerInfo[]));
            _typeMapping.Add(STRONG_PATH_TYPE_SHORT_NAME, typeof(MonStrongPath));
            _typeMapping.Add(STRONG_PATH_ARRAY_TYPE_SHORT_NAME, typeof(MonStrongPath[]));
            _typeMapping.Add(TEXT_ID_TYPE_SHORT_NAME, typeof(MonTextId));
            _typeMapping.Add(TEXT_ID_ARRAY_TYPE_SHORT_NAME, typeof(MonTextId[]));
            _typeMapping.Add(UID_ID_TYPE_SHORT_NAME, typeof(MonUidId));
            _typeMapping.Add(UID_ID_ARRAY_TYPE_SHORT_NAME, typeof(MonUidId[]));
            _typeMapping.Add(THUMBPRINT_ID_TYPE_SHORT_NAME, typeof(MonThumbprintId));
            _typeMapping.Add(THUMBPRINT_ID_ARRAY_TYPE_SHORT_NAME, typeof(MonThumbprintId[]));
            _typeMapping.Add(METHOD_SIGNATURE_TYPE_SHORT_NAME, typeof(MonMethodSignature));
            _typeMapping.Add(IOBJECT_PROTOTYPE_TYPE_SHORT_NAME,
                typeof(IMonObjectPrototype));
            _typeMapping.Add(IOBJECT_PROTOTYPE_ARRAY_TYPE_SHORT_NAME,
                typeof(IMonObjectPrototype[]));
            _typeMapping.Add(STAMP_TYPE_SHORT_NAME, typeof(MonObjectStamp));
            _typeMapping.Add(STAMP_ARRAY_TYPE_SHORT_NAME, typeof(MonObjectStamp[]));
            _typeMapping.Add(WEAK_PATH_TYPE_SHORT_NAME, typeof(MonWeakPath));
            _typeMapping.Add(WEAK_PATH_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonWeakPath[]));
            _typeMapping.Add(WEAK_PATH_POINT_TYPE_SHORT_NAME, typeof(MonWeakPathPoint));
            _typeMapping.Add(WEAK_PATH_POINT_TYPE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonWeakPathPoint[]));
            _typeMapping.Add(X509_BUNDLE_SHORT_NAME, typeof(MonX509Bundle));
            _typeMapping.Add(X509_BUNDLE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonX509Bundle[]));
            _typeMapping.Add(TIME_SPAN_BUNDLE_SHORT_NAME, typeof(MonTimeSpanBundle));
            _typeMapping.Add(TIME_SPAN_BUNDLE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonTimeSpanBundle[]));

            // Each closed generic type needs its own entry. A MonJvp with any other type argument
            // is not in the map and falls back to its full type name and assembly name.
            _typeMapping.Add(JVP_INT, typeof(MonJvp<int>));
            _typeMapping.Add(JVP_LONG, typeof(MonJvp<long>));
            _typeMapping.Add(JVP_BYTE, typeof(MonJvp<byte>));
            _typeMapping.Add(JVP_SBYTE, typeof(MonJvp<sbyte>));
            _typeMapping.Add(JVP_USHORT, typeof(MonJvp<ushort>));
            _typeMapping.Add(JVP_UINT, typeof(MonJvp<uint>));
            _typeMapping.Add(JVP_ULONG, typeof(MonJvp<ulong>));
            _typeMapping.Add(JVP_DECIMAL, typeof(MonJvp<decimal>));
            _typeMapping.Add(JVP_DOUBLE, typeof(MonJvp<double>));
            _typeMapping.Add(JVP_FLOAT, typeof(MonJvp<float>));
            _typeMapping.Add(JVP_GUID, typeof(MonJvp<Guid>));
            _typeMapping.Add(JVP_STRONG_PATH, typeof(MonJvp<MonStrongPath>));
            _typeMapping.Add(JVP_SHORT, typeof(MonJvp<short>));


            #endregion

            #region Tags

            _typeMapping.Add(TAG_TYPE_SHORT_NAME, typeof(MonTag));
            _typeMapping.Add(TAG_ARRAY_TYPE_SHORT_NAME, typeof(MonTag[]));
            _typeMapping.Add(TAG_PROTOTYPE_TYPE_SHORT_NAME, typeof(MonTagPrototype));
            _typeMapping.Add(TAG_PROTOTYPE_ARRAY_TYPE_SHORT_NAME, typeof(MonTagPrototype[]));
            _typeMapping.Add(TAG_GROUP_TYPE_SHORT_NAME, typeof(MonTagGroup));
            _typeMapping.Add(TAG_GROUP_ARRAY_TYPE_SHORT_NAME, typeof(MonTagGroup[]));
            _typeMapping.Add(TAG_GROUP_PROTOTYPE_TYPE_SHORT_NAME,
                typeof(MonTagGroupPrototype));
            _typeMapping.Add(TAG_GROUP_PROTOTYPE_ARRAY_TYPE_SHORT_NAME,
                typeof(MonTagGroupPrototype[]));

            #endregion

            #region Converters

            _typeMapping.Add(SCALE_CONVERTER_TYPE_SHORT_NAME, typeof(MonLinearScaleValueConverter));
            _typeMapping.Add(SCALE_CONVERTER_ARRAY_TYPE_SHORT_NAME,
                typeof(MonLinearScaleValueConverter[]));
            _typeMapping.Add(SCALE_CONVERTER_PROTOTYPE_TYPE_SHORT_NAME,
                typeof(MonLinearScaleValueConverterPrototype));
            _typeMapping.Add(SCALE_CONVERTER_PROTOTYPE_ARRAY_TYPE_SHORT_NAME,
                typeof(MonLinearScaleValueConverterPrototype[]));
            _typeMapping.Add(DIV_CONVERTER_TYPE_SHORT_NAME, typeof(MonDivideValueConverter));
            _typeMapping.Add(DIV_CONVERTER_ARRAY_TYPE_SHORT_NAME,
                typeof(MonDivideValueConverter[]));
            _typeMapping.Add(DIV_CONVERTER_PROTOTYPE_TYPE_SHORT_NAME,
                typeof(MonDivideValueConverterPrototype));
            _typeMapping.Add(DIV_CONVERTER_PROTOTYPE_ARRAY_TYPE_SHORT_NAME,
                typeof(MonDivideValueConverterPrototype[]));
            _typeMapping.Add(NOT_CONVERTER_TYPE_SHORT_NAME, typeof(MonLogicalNotValueConverter));
            _typeMapping.Add(NOT_CONVERTER_ARRAY_TYPE_SHORT_NAME,
                typeof(MonLogicalNotValueConverter[]));
            _typeMapping.Add(NOT_CONVERTER_PROTOTYPE_TYPE_SHORT_NAME,
                typeof(MonLogicalNotValueConverterPrototype));
            _typeMapping.Add(NOT_CONVERTER_PROTOTYPE_ARRAY_TYPE_SHORT_NAME,
                typeof(MonLogicalNotValueConverterPrototype[]));

            #endregion

            #region Time series

            // Names here are built by concatenation. For example, "ts" + "Prot" + "[]" gives
            // "tsProt[]" for MonTimeSeriesPrototype[], so changing PROTOTYPE_POSTFIX or
            // ARRAY_POSTFIX renames every composed key.
            _typeMapping.Add(TIME_SERIES_SHORT_NAME, typeof(MonTimeSeries));
            _typeMapping.Add(TIME_SERIES_SHORT_NAME + ARRAY_POSTFIX, typeof(MonTimeSeries[]));

            _typeMapping.Add(TIME_SERIES_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonTimeSeriesPrototype));
            _typeMapping.Add(TIME_SERIES_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonTimeSeriesPrototype[]));

            // INTERFACE_PREFIX turns "tsg" into "itsg", which keeps the interface key apart from
            // the class key "tsg". Both must stay unique because the map is looked up in both
            // directions.
            _typeMapping.Add(INTERFACE_PREFIX + TIME_SERIES_GROUP_SHORT_NAME, typeof(IMonTimeSeriesGroup));
            _typeMapping.Add(INTERFACE_PREFIX + TIME_SERIES_GROUP_SHORT_NAME + ARRAY_POSTFIX, typeof(IMonTimeSeriesGroup[]));
            _typeMapping.Add(TIME_SERIES_GROUP_SHORT_NAME, typeof(MonTimeSeriesGroup));
            _typeMapping.Add(TIME_SERIES_GROUP_SHORT_NAME + ARRAY_POSTFIX, typeof(MonTimeSeriesGroup[]));

            _typeMapping.Add(TIME_SERIES_GROUP_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonTimeSeriesGroupPrototype));
            _typeMapping.Add(TIME_SERIES_GROUP_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX,
                typeof(MonTimeSeriesGroupPrototype[]));

            #endregion

            #region Script objects

            // Script objects follow one pattern: the base name, then "[]", "Prot" and "Prot[]".
            // For example: "datatg", "datatg[]", "datatgProt", "datatgProt[]".
            _typeMapping.Add(DATA_TRIGGER_SHORT_NAME, typeof(MonDataTrigger));
            _typeMapping.Add(DATA_TRIGGER_SHORT_NAME + ARRAY_POSTFIX, typeof(MonDataTrigger[]));
            _typeMapping.Add(DATA_TRIGGER_SHORT_NAME + PROTOTYPE_POSTFIX,
                typeof(MonDataTriggerPrototype));
            _typeMapping.Add(DATA_TRIGGER_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX,
                typeof(MonDataTriggerPrototype[]));

            _typeMapping.Add(EXPRESSION_SHORT_NAME, typeof(MonExpression));
            _typeMapping.Add(EXPRESSION_SHORT_NAME + ARRAY_POSTFIX, typeof(MonExpression[]));
            _typeMapping.Add(EXPRESSION_SHORT_NAME + PROTOTYPE_POSTFIX,
                typeof(MonExpressionPrototype));
            _typeMapping.Add(EXPRESSION_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX,
                typeof(MonExpressionPrototype[]));

            _typeMapping.Add(EXPRESSION_GROUP_SHORT_NAME, typeof(MonExpressionGroup));
            _typeMapping.Add(EXPRESSION_GROUP_SHORT_NAME + ARRAY_POSTFIX, typeof(MonExpressionGroup[]));
            _typeMapping.Add(EXPRESSION_GROUP_SHORT_NAME + PROTOTYPE_POSTFIX,
                typeof(MonExpressionGroupPrototype));
            _typeMapping.Add(EXPRESSION_GROUP_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX,
                typeof(MonExpressionGroupPrototype[]));

            _typeMapping.Add(EXPRESSION_LINKED_MODULE_SHORT_NAME, typeof(MonLinkedModule));
            _typeMapping.Add(EXPRESSION_LINKED_MODULE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonLinkedModule[]));
            _typeMapping.Add(EXPRESSION_LINKED_MODULE_SHORT_NAME + PROTOTYPE_POSTFIX,
                typeof(MonLinkedModulePrototype));
            _typeMapping.Add(EXPRESSION_LINKED_MODULE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX,
                typeof(MonLinkedModulePrototype[]));

            _typeMapping.Add(MODULE_SHORT_NAME, typeof(MonModule));
            _typeMapping.Add(MODULE_SHORT_NAME + ARRAY_POSTFIX, typeof(MonModule[]));
            _typeMapping.Add(MODULE_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonModulePrototype));
            _typeMapping.Add(MODULE_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonModulePrototype[]));

            _typeMapping.Add(PERIODIC_TRIGGER_SHORT_NAME, typeof(MonPeriodicTrigger));
            _typeMapping.Add(PERIODIC_TRIGGER_SHORT_NAME + ARRAY_POSTFIX,
                typeof(MonPeriodicTrigger[]));
            _typeMapping.Add(PERIODIC_TRIGGER_SHORT_NAME + PROTOTYPE_POSTFIX,
                typeof(MonPeriodicTriggerPrototype));
            _typeMapping.Add(PERIODIC_TRIGGER_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX,
                typeof(MonPeriodicTriggerPrototype[]));

            // The trigger interface gets only the plain and array forms, with no prototype
            // entries.
            _typeMapping.Add(IEXPRESSION_TRIGGER_SHORT_NAME, typeof(IMonExpressionTrigger));
            _typeMapping.Add(IEXPRESSION_TRIGGER_SHORT_NAME + ARRAY_POSTFIX,
                typeof(IMonExpressionTrigger[]));

            #endregion

            #region Method Objects

            // Class and interface forms use separate names, for example "miarg" and "imiarg". Each
            // has plain, array, prototype and prototype-array keys, giving eight entries for input
            // arguments and eight for output arguments.
            _typeMapping.Add(METHOD_INPUT_ARGUMENT_SHORT_NAME,
                typeof(MonMethodInputArgument));
            _typeMapping.Add(METHOD_IINPUT_ARGUMENT_SHORT_NAME,
                typeof(IMonMethodInputArgument));
            _typeMapping.Add(METHOD_INPUT_ARGUMENT_SHORT_NAME + ARRAY_POSTFIX,
                typeof(MonMethodInputArgument[]));
            _typeMapping.Add(METHOD_IINPUT_ARGUMENT_SHORT_NAME + ARRAY_POSTFIX,
                typeof(IMonMethodInputArgument[]));
            _typeMapping.Add(METHOD_INPUT_ARGUMENT_SHORT_NAME + PROTOTYPE_POSTFIX,
                typeof(MonMethodInputArgumentPrototype));
            _typeMapping.Add(METHOD_IINPUT_ARGUMENT_SHORT_NAME + PROTOTYPE_POSTFIX,
                typeof(IMonMethodInputArgumentPrototype));
            _typeMapping.Add(METHOD_INPUT_ARGUMENT_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX,
                typeof(MonMethodInputArgumentPrototype[]));
            _typeMapping.Add(
                METHOD_IINPUT_ARGUMENT_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX,
                typeof(IMonMethodInputArgumentPrototype[]));

            _typeMapping.Add(METHOD_OUTPUT_ARGUMENT_SHORT_NAME,
                typeof(MonMethodOutputArgument));
            _typeMapping.Add(METHOD_IOUTPUT_ARGUMENT_SHORT_NAME,
                typeof(IMonMethodOutputArgument));
            _typeMapping.Add(METHOD_OUTPUT_ARGUMENT_SHORT_NAME + ARRAY_POSTFIX,
                typeof(MonMethodOutputArgument[]));
            _typeMapping.Add(METHOD_IOUTPUT_ARGUMENT_SHORT_NAME + ARRAY_POSTFIX,
                typeof(IMonMethodOutputArgument[]));
            _typeMapping.Add(METHOD_OUTPUT_ARGUMENT_SHORT_NAME + PROTOTYPE_POSTFIX,
                typeof(MonMethodOutputArgumentPrototype));
            _typeMapping.Add(METHOD_IOUTPUT_ARGUMENT_SHORT_NAME + PROTOTYPE_POSTFIX,
                typeof(IMonMethodOutputArgumentPrototype));
            _typeMapping.Add(METHOD_OUTPUT_ARGUMENT_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX,
                typeof(MonMethodOutputArgumentPrototype[]));
            _typeMapping.Add(
                METHOD_IOUTPUT_ARGUMENT_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX,
                typeof(IMonMethodOutputArgumentPrototype[]));

            #endregion

            #region OpcUa Objects

            // This yields "alias", "alias[]", "aliasProt" and "aliasProt[]".
            _typeMapping.Add(ALIAS_SHORT_NAME, typeof(MonOpcUaAlias));
            _typeMapping.Add(ALIAS_SHORT_NAME + ARRAY_POSTFIX, typeof(MonOpcUaAlias[]));
            _typeMapping.Add(ALIAS_SHORT_NAME + PROTOTYPE_POSTFIX, typeof(MonOpcUaAliasPrototype));
            _typeMapping.Add(ALIAS_SHORT_NAME + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonOpcUaAliasPrototype[]));

            #endregion


            #region Security Objects

            // This yields "lacinf", "lacinf[]", "lacinfProt" and "lacinfProt[]".
            _typeMapping.Add(LOCAL_CLIENT_ACCESS_INFO, typeof(MonLocalClientAccessInfo));
            _typeMapping.Add(LOCAL_CLIENT_ACCESS_INFO + ARRAY_POSTFIX, typeof(MonLocalClientAccessInfo[]));
            _typeMapping.Add(LOCAL_CLIENT_ACCESS_INFO + PROTOTYPE_POSTFIX, typeof(MonLocalClientAccessInfoPrototype));
            _typeMapping.Add(LOCAL_CLIENT_ACCESS_INFO + PROTOTYPE_POSTFIX + ARRAY_POSTFIX, typeof(MonLocalClientAccessInfoPrototype[]));

            #endregion


            #region Core Managers Info

            // Manager info types use literal keys with no constants and no array or prototype
            // forms. A caller mapping must not reuse these strings.
            _typeMapping.Add("core-srvinf", typeof(MonServerManagerInfo));
            _typeMapping.Add("core-sercinf", typeof(MonSecurityManagerInfo));
            _typeMapping.Add("core-devinf", typeof(MonDeviceManagerInfo));
            _typeMapping.Add("core-taginf", typeof(MonTagManagerInfo));
            _typeMapping.Add("core-opcuainf", typeof(MonOpcUaManagerInfo));
            _typeMapping.Add("core-scriptinf", typeof(MonScriptManagerInfo));
            _typeMapping.Add("core-storeinf", typeof(MonStoreManagerInfo));
            _typeMapping.Add("core-tsinf", typeof(MonTimeSeriesManagerInfo));

            #endregion

        }

        /// <summary>
        /// Run insteal of <see cref="BindToType"/> when serialize starting.
        /// </summary>
        /// <param name="serializedType"></param>
        /// <param name="assemblyName"></param>
        /// <param name="typeName"></param>
        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            // Both conditions must hold to get the short form. The assembly name must begin with
            // "Briretec" in any letter case, and the type itself must be in the map. A mapped type
            // from another assembly, or an unmapped Briretec type, takes the fallback below.
            if (serializedType.Assembly.GetName().Name.StartsWith("Briretec", StringComparison.OrdinalIgnoreCase)
                && _typeMapping.ContainsKey(serializedType))
            {
                // The marker replaces the assembly name. BindToType recognizes it by exact string
                // equality, so it must never equal a real assembly name.
                assemblyName = BRIRETEC_ASSEMBLY_MARKER;
                typeName = _typeMapping.GetBySecond(serializedType);
                return;
            }

            // The fallback writes only the simple assembly name, without version, culture or
            // public key token. Reading therefore resolves against whichever version of that
            // assembly is loaded.
            assemblyName = serializedType.Assembly.GetName().Name;
            typeName = serializedType.FullName;
        }

        /// <summary>
        /// Run at deserialize starting.
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public Type BindToType(string assemblyName, string typeName)
        {
            // A marked name is resolved only from the map, with no Type.GetType attempt. What
            // happens for an unknown short name is decided by GetByFirst.
            if (assemblyName == BRIRETEC_ASSEMBLY_MARKER)
            {
                return _typeMapping.GetByFirst(typeName);
            }


            // Example: typeName "System.Collections.Generic.List`1[[System.Int32,
            // System.Private.CoreLib]]" with assemblyName "System.Private.CoreLib" gives
            // "System.Collections.Generic.List`1[[System.Int32, System.Private.CoreLib]],
            // System.Private.CoreLib".
            var qualifiedName = typeName + ", " + assemblyName;
            var resolvedType = Type.GetType(qualifiedName);
            // The core library retry runs only after direct resolution fails. It also inspects
            // typeName, not just assemblyName, because generic arguments carry their own assembly
            // names. For example, List`1 of a Briretec type with System.Int32 arguments has a
            // Briretec assembly but still names the core library inside.
            if (resolvedType == null)
            {
                // Ошибки десериализации базового типа для .NET приложений 
                // которые десереализуют объекты из .NET Core
                if (assemblyName == NET_CORE_CORE_LIB
                    || typeName.IndexOf(NET_CORE_CORE_LIB, StringComparison.OrdinalIgnoreCase) > -1)
                {
                    // Replace swaps every occurrence in the qualified name, including those inside
                    // generic arguments. This lets a name written on .NET Core resolve on .NET
                    // Framework.
                    resolvedType = Type.GetType(qualifiedName.Replace(
                        NET_CORE_CORE_LIB,
                        NET_FRAMEWORK_COR_LIB));
                }
                // Ошибки десериализации базового типа для .NET Core приложений 
                // которые десереализуют объекты из .NET приложений
                else if (assemblyName == NET_FRAMEWORK_COR_LIB
                        || typeName.IndexOf(NET_FRAMEWORK_COR_LIB, StringComparison.OrdinalIgnoreCase) > -1)
                {
                    // This is the reverse direction: a name written on .NET Framework is rewritten
                    // so it resolves on .NET Core.
                    resolvedType = Type.GetType(qualifiedName.Replace(
                        NET_FRAMEWORK_COR_LIB,
                        NET_CORE_CORE_LIB));
                }
            }

            // The result can be null when neither the direct lookup nor the core library swap
            // resolves the name.
            return resolvedType;
        }

        /// <summary>
        /// Инициализирует новый экземпляр биндера.
        /// </summary>
        public MonJsonTypeBinder() { }

        /// <summary>
        /// Экземпляр класса с тпоаредилённым биндером.
        /// </summary>
        public static readonly MonJsonTypeBinder Instance = new MonJsonTypeBinder();
    }
}
