// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Application service data unit: type identification, variable structure qualifier (count and
    /// sequence bit), cause of transmission with test and negative bits and originator address,
    /// common address, then the information objects.
    /// </summary>
    public class ASDU
    {
        private readonly ApplicationLayerParameters _parameters;
        private readonly List<InformationObject> _objects = new List<InformationObject>();
        private readonly byte[] _payload;
        private readonly int _payloadStart;
        private int _count;
        private int _size;

        /// <summary>
        /// An empty ASDU to fill with AddInformationObject; the first object fixes the type.
        /// </summary>
        public ASDU(ApplicationLayerParameters parameters, CauseOfTransmission cot, bool isTest, bool isNegative, byte oa, int ca, bool isSequence)
        {
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            Cot = cot;
            IsTest = isTest;
            IsNegative = isNegative;
            Oa = oa;
            Ca = ca;
            IsSequence = isSequence;
            _size = HeaderSize(parameters);
        }

        /// <summary>
        /// Decodes an ASDU of msgLength octets at bufPos of msg.
        /// </summary>
        public ASDU(ApplicationLayerParameters parameters, byte[] msg, int bufPos, int msgLength)
        {
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            var header = HeaderSize(parameters);
            if (msgLength < header || msg.Length < bufPos + msgLength)
                throw new ASDUParsingException("Message header too small");

            var index = bufPos;
            TypeId = (TypeID)msg[index++];
            IsSequence = (msg[index] & 0x80) != 0;
            _count = msg[index++] & 0x7F;
            var cot = msg[index++];
            Cot = (CauseOfTransmission)(cot & 0x3F);
            IsNegative = (cot & 0x40) != 0;
            IsTest = (cot & 0x80) != 0;
            if (parameters.SizeOfCOT == 2)
                Oa = msg[index++];
            Ca = msg[index++];
            if (parameters.SizeOfCA == 2)
                Ca |= msg[index++] << 8;

            _payloadStart = 0;
            _payload = new byte[msgLength - header];
            Buffer.BlockCopy(msg, index, _payload, 0, _payload.Length);
            _size = msgLength;
        }

        public TypeID TypeId { get; private set; }

        public CauseOfTransmission Cot { get; set; }

        public bool IsTest { get; set; }

        public bool IsNegative { get; set; }

        public byte Oa { get; set; }

        public int Ca { get; set; }

        public bool IsSequence { get; private set; }

        public int NumberOfElements => _payload != null ? _count : _objects.Count;

        /// <summary>
        /// Adds an object of the ASDU's type; false when it does not fit in MaxSizeOfASDU.
        /// </summary>
        public bool AddInformationObject(InformationObject io)
        {
            if (_payload != null)
                throw new InvalidOperationException("A received ASDU cannot be extended.");

            if (_objects.Count == 0)
                TypeId = io.Type;
            else if (io.Type != TypeId)
                throw new ArgumentException("Information object has another type than the ASDU.", nameof(io));

            if (_objects.Count >= 127)
                return false;

            var sequenceMember = IsSequence && _objects.Count > 0;
            if (sequenceMember && io.ObjectAddress != _objects[0].ObjectAddress + _objects.Count)
                throw new ArgumentException("Objects of a sequence have consecutive addresses.", nameof(io));

            var length = io.EncodedLength(_parameters, sequenceMember);
            if (_size + length > _parameters.MaxSizeOfASDU)
                return false;

            _size += length;
            _objects.Add(io);
            return true;
        }

        /// <summary>
        /// The index-th information object; a received ASDU decodes it on each call.
        /// </summary>
        public InformationObject GetElement(int index)
        {
            if (index < 0 || index >= NumberOfElements)
                throw new ArgumentOutOfRangeException(nameof(index));

            if (_payload == null)
                return _objects[index];

            var factory = InformationObjectFactories.Get(TypeId)
                          ?? throw new ASDUParsingException($"Unknown ASDU type id: {TypeId}");
            var elementSize = factory.GetEncodedSize();

            if (!IsSequence)
            {
                var start = _payloadStart + index * (_parameters.SizeOfIOA + elementSize);
                if (start + _parameters.SizeOfIOA + elementSize > _payload.Length)
                    throw new ASDUParsingException("Message too small for the information objects it announces");
                return factory.Decode(_parameters, _payload, start, false);
            }

            var firstAddress = InformationObject.ReadAddress(_parameters, _payload, _payloadStart);
            var elementStart = _payloadStart + _parameters.SizeOfIOA + index * elementSize;
            if (elementStart + elementSize > _payload.Length)
                throw new ASDUParsingException("Message too small for the information objects it announces");
            var io = factory.Decode(_parameters, _payload, elementStart, true);
            io.ObjectAddress = firstAddress + index;
            return io;
        }

        /// <summary>
        /// The encoded ASDU.
        /// </summary>
        public byte[] AsByteArray()
        {
            var frame = new List<byte>(_size)
            {
                (byte)TypeId,
                (byte)((IsSequence ? 0x80 : 0) | (NumberOfElements & 0x7F)),
                (byte)(((int)Cot & 0x3F) | (IsNegative ? 0x40 : 0) | (IsTest ? 0x80 : 0))
            };
            if (_parameters.SizeOfCOT == 2)
                frame.Add(Oa);
            frame.Add((byte)Ca);
            if (_parameters.SizeOfCA == 2)
                frame.Add((byte)(Ca >> 8));

            if (_payload != null)
            {
                frame.AddRange(_payload);
            }
            else
            {
                for (var i = 0; i < _objects.Count; i++)
                    _objects[i].Encode(frame, _parameters, IsSequence && i > 0);
            }

            return frame.ToArray();
        }

        private static int HeaderSize(ApplicationLayerParameters parameters)
        {
            return parameters.SizeOfTypeId + parameters.SizeOfVSQ + parameters.SizeOfCOT + parameters.SizeOfCA;
        }

        public override string ToString()
        {
            return $"{TypeId} COT={Cot}{(IsNegative ? " negative" : "")}{(IsTest ? " test" : "")} OA={Oa} CA={Ca} elements={NumberOfElements}";
        }
    }
}
