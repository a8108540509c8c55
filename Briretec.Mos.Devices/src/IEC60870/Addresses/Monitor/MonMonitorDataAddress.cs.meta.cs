/*
 * An abstract base for IEC 60870-5-101/104 monitor-direction data addresses, adding an ASDU type
 * and a read mode to the IOA address it derives from. Both values sit in private fields exposed
 * through properties that carry permission and validation attributes. The address always reports
 * itself read-only, and its display text is built by a shared IEC 60870 utility from the whole
 * object. Ordering compares the ASDU type first, then the base ordering, then the option, then the
 * read mode.
 */
#define PostSharp_
using PostSharp.Serialization;
using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.DataAddress;
using Newtonsoft.Json;
using PostSharp.Reflection;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Infrastructure;

using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Devices.IEC60870.Validation;
using Briretec.Mos.Core.Transactions;
using System.ComponentModel;
using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    //    ========================================================================
    //    Prototype
    //        MonMonitorDataAddressPrototype                MonIOADataAddressPrototype
    //                |                                             |
    //                |                                             |
    //                |                 +---------------------------+
    //                |                 |
    //                v                 v
    //    ========================================================================
    //    Instance
    //        MonMonitorDataAddress<TPrototype>             MonIOADataAddress<TPrototype>
    //                    |                                     |
    //                    |                                     |
    //                    +---------------------------+---------+
    //                                                |
    //                                                |
    //                                                v
    //
    /// <summary>
    /// IEC60870-5-101/104"Monitor"(上位机和终端设备间)数据地址
    /// </summary>
    [TrackingObject]
    public abstract class MonMonitorDataAddress<TPrototype> : MonIOADataAddress<TPrototype>,
        IMonMonitorDataAddress
        where TPrototype : IMonMonitorDataAddressPrototype
    {
        #region 属性

        #region PUBLIC CONST PROP - ASDUTYPE_DISPLAY_NAME
        /// <summary>
        /// Used as the DisplayName of ASDUType, so changing it changes the label shown for that
        /// property.
        /// </summary>
        public const string ASDUTYPE_DISPLAY_NAME = "ASDU Type";
        #endregion
        #region PRIVATE PROP - _asduType
        /// <summary>
        /// Links this field to the ASDUType property by nameof, so renaming the property keeps the
        /// link.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(ASDUType) })]
        MonMonitorASDUType _asduType;
        #endregion

        #region PUBLIC CONST PROP - ASDU_TYPE_SHORT_NAME
        public const string ASDU_TYPE_SHORT_NAME = "asdu";
        #endregion
        #region PUBLIC CONST PROP - READ_MODE_SHORT_NAME
        public const string READ_MODE_SHORT_NAME = "read";
        #endregion
        #region PUBLIC CONST PROP - READ_MODE_DISPLAY_NAME
        public const string READ_MODE_DISPLAY_NAME = "Read mode";
        #endregion
        #region PRIVATE PROP - _readMode
        /// <summary>
        /// Starts as None, and no constructor here sets it, so every new instance begins with this
        /// read mode until ReadMode is assigned.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(ReadMode) })]
        MonIEC60870ReadMode _readMode = MonIEC60870ReadMode.None;
        #endregion
        
        #region 【IMonIEC60870MonitorDataAddress】

        #region PUBLIC ABS PROP - Option
        /// <inheritdoc />
        public abstract MonMonitorASDUOption Option { get; }
        #endregion
        #region PUBLIC VIR PROP - IsReadOnly
        /// <inheritdoc />
        public override bool IsReadOnly => true;
        #endregion

        #region PUBLIC PROP - ASDUType
        /// <inheritdoc />
        #region >>>>>>>>>>> ASPECT >>>>>>>>>>> 
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        #endregion <<<<<<<<<<< ASPECT <<<<<<<<<<<
        [DisplayName(ASDUTYPE_DISPLAY_NAME)]
        [MonASDUTypeIdValidation]
        public MonMonitorASDUType ASDUType
        {
            get
            {
                return _asduType;
            }
            // Stores the value without a check here; the rule for accepted values is declared by
            // MonASDUTypeIdValidation on the property.
            set
            {
                _asduType = value;
            }
        }
        #endregion
        #region PUBLIC PROP - ReadMode
        /// <inheritdoc />
        #region >>>>>>>>>>> ASPECT >>>>>>>>>>> 
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.UpdateTag)]
        #endregion <<<<<<<<<<< ASPECT <<<<<<<<<<<
        [DisplayName(READ_MODE_DISPLAY_NAME)]
        [MonASDUReadModeValidation]
        public MonIEC60870ReadMode ReadMode
        {
            get
            {
                return _readMode;
            }
            // Like ASDUType, the setter only stores the value; MonASDUReadModeValidation on the
            // property declares what is accepted.
            set
            {
                _readMode = value;
            }
        }
        #endregion
        #endregion
        #region PUBLIC OVERRIDE PROP - DisplayText

        #region PUBLIC OVERRIDE PROP - DisplayText

        /// <inheritdoc />
        public override string DisplayText =>
            MonIEC60870DataAddressUtils.GetDisplayText(this);
        #endregion

        #endregion


        #endregion

        #region 构造函数
        #region PROTECTED CONSTRUCTOR - MonMonitorDataAddress

        #region PROTECTED CONSTRUCTOR - MonMonitorDataAddress
        /// <summary>
        /// 初始化类型<see cref="MonMonitorDataAddress"/>的新实例
        /// </summary>
        /// <param name="context">上下文环境</param>
        /// <param name="dataType">数据类型</param>
        /// <param name="asduType">ASDU类型</param>
        /// <param name="options">类创建选项</param>
        protected MonMonitorDataAddress(IMonContext context, 
            MonDataType dataType,
            MonMonitorASDUType asduType,
            MonInstanceOptions options = null)
            : base(context, dataType, options)
        {
            // Assigns through the property rather than the field. The stamp-based constructor
            // below never sets it, so such instances keep the default ASDU type until it is
            // assigned.
            ASDUType = asduType;
        }
        #endregion

        #region PROTECTED CONSTRUCTOR - MonMonitorDataAddress
        /// <summary>
        /// 初始化类型<see cref="MonMonitorDataAddress"/>的新实例
        /// </summary>
        /// <param name="stamp">对象标识</param>
        /// <param name="dataType">数据类型</param>
        protected MonMonitorDataAddress(MonObjectStamp stamp, MonDataType dataType)
          : base(stamp, dataType)
        { }
        #endregion

        #endregion
        #endregion

        #region 方法

        #region PUBLIC METHOD - CompareTo
        /// <inheritdoc />
        public override int CompareTo(IMonDataAddressBase other)
        {
            // Only addresses that expose the common monitor members get the four-key ordering; any
            // other address falls back to the base comparison alone.
            if (other is IMonCommonMonitorDataAddress _other)
            {
                // The ASDU type is the primary key. Two monitor addresses with different ASDU
                // types order by type, whatever the base comparison would say.
                int b = ASDUType.CompareTo(_other.ASDUType);
                if (b != 0) return b;

                // Only reached when the ASDU types are equal, so the base ordering acts as the
                // second key.
                b = base.CompareTo(other);
                if (b != 0) return b;

                // The abstract Option is the third key, so each derived type's option decides ties
                // left by the type and the base ordering.
                b = Option.CompareTo(_other.Option);
                if (b != 0) return b;

                // The read mode is the last key, so addresses equal in everything else but set to
                // different read modes are still distinct.
                b = ReadMode.CompareTo(_other.ReadMode);
                if (b != 0) return b;

                // b is 0 here: the two addresses are equal on all four keys.
                return b;
            }
            else
                return base.CompareTo(other);
        }
        #endregion

        #endregion
    }
}
