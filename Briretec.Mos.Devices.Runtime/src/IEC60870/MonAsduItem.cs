/*
 * Holds one ASDU received for a link address and common address, with its type identification and
 * the UTC arrival time passed to the base buffer item. All values are set once in the constructor
 * behind private setters, so the item does not change after it is buffered.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using System;
using TypeID = Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeID;

namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    public sealed class MonAsduItem : MonScanBufferItem
    {
        public MonAsduItem(int linkAddress, int commonAddress, TypeID typeId, DateTime arrivalTimeUtc, ASDU asdu) : base(arrivalTimeUtc)
        {
            LinkAddress = linkAddress;
            CommonAddress = commonAddress;
            TypeId = typeId;
            Asdu = asdu;
        }

        /// <summary>
        /// True only for the fourteen command type identifications listed, each with and without
        /// time tag; any other type gives false.
        /// </summary>
        public bool IsControl
        {
            get => TypeId == TypeID.C_SC_NA_1 || TypeId == TypeID.C_SC_TA_1 || 
                TypeId == TypeID.C_DC_NA_1 || TypeId == TypeID.C_DC_TA_1 || 
                TypeId == TypeID.C_RC_NA_1 || TypeId == TypeID.C_RC_TA_1 || 
                TypeId == TypeID.C_SE_NA_1 || TypeId == TypeID.C_SE_TA_1 || 
                TypeId == TypeID.C_SE_NB_1 || TypeId == TypeID.C_SE_TB_1 || 
                TypeId == TypeID.C_SE_NC_1 || TypeId == TypeID.C_SE_TC_1 ||
                TypeId == TypeID.C_BO_NA_1 || TypeId == TypeID.C_BO_TA_1;
        }

        public int LinkAddress { get; private set; }

        public int CommonAddress { get; private set;}

        public TypeID TypeId { get; private set; }

        public ASDU Asdu { get; private set; }
    }
}
