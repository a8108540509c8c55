// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl
{
    /// <summary>
    /// Decoder of one type identification: a decode function and the element size.
    /// </summary>
    public sealed class DelegateIOFactory : IPrivateIOFactory
    {
        private readonly Func<ApplicationLayerParameters, byte[], int, bool, InformationObject> _decode;
        private readonly int _encodedSize;

        public DelegateIOFactory(Func<ApplicationLayerParameters, byte[], int, bool, InformationObject> decode, int encodedSize)
        {
            _decode = decode ?? throw new ArgumentNullException(nameof(decode));
            _encodedSize = encodedSize;
        }

        public InformationObject Decode(ApplicationLayerParameters parameters, byte[] msg, int startIndex, bool isSequence)
        {
            return _decode(parameters, msg, startIndex, isSequence);
        }

        public int GetEncodedSize() => _encodedSize;
    }
}
