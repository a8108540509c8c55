// Plain in-process stand-in for the OPC UA stack: a method node; a call checks the arguments against
// InputArguments and runs OnCallMethod.
using System;
using System.Collections.Generic;

namespace Opc.Ua
{
    public class MethodState : BaseInstanceState
    {
        private PropertyState<Argument[]> _inputArguments;
        private PropertyState<Argument[]> _outputArguments;

        public MethodState(NodeState parent) : base(NodeClass.Method, parent)
        {
        }

        public bool Executable { get; set; }

        public bool UserExecutable { get; set; }

        public PropertyState<Argument[]> InputArguments
        {
            get => _inputArguments;
            set
            {
                _inputArguments = value;
                SetArgumentParent(value);
            }
        }

        public PropertyState<Argument[]> OutputArguments
        {
            get => _outputArguments;
            set
            {
                _outputArguments = value;
                SetArgumentParent(value);
            }
        }

        public GenericMethodCalledEventHandler OnCallMethod { get; set; }

        public override void GetChildren(ISystemContext context, IList<BaseInstanceState> children)
        {
            if (_inputArguments != null)
            {
                children.Add(_inputArguments);
            }

            if (_outputArguments != null)
            {
                children.Add(_outputArguments);
            }

            base.GetChildren(context, children);
        }

        protected override ServiceResult ReadNonValueAttribute(ISystemContext context, uint attributeId, ref object value)
        {
            switch (attributeId)
            {
                case Attributes.Executable: value = Executable; return ServiceResult.Good;
                case Attributes.UserExecutable: value = UserExecutable; return ServiceResult.Good;
                default: return base.ReadNonValueAttribute(context, attributeId, ref value);
            }
        }

        /// <summary>
        /// Checks that the method may run and that the argument count matches, then runs the call with
        /// one output slot per declared output argument.
        /// </summary>
        public virtual ServiceResult Call(ISystemContext context, NodeId objectId, IList<Variant> inputArguments,
            IList<ServiceResult> argumentErrors, IList<Variant> outputArguments)
        {
            if (!Executable)
            {
                return StatusCodes.BadNotExecutable;
            }

            if (!UserExecutable)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            var declaredInputs = _inputArguments?.Value ?? Array.Empty<Argument>();
            var inputs = new List<object>();

            foreach (var argument in inputArguments ?? Array.Empty<Variant>())
            {
                inputs.Add(argument.Value);
                argumentErrors?.Add(ServiceResult.Good);
            }

            if (inputs.Count < declaredInputs.Length)
            {
                return StatusCodes.BadArgumentsMissing;
            }

            if (inputs.Count > declaredInputs.Length)
            {
                return StatusCodes.BadTooManyArguments;
            }

            var declaredOutputs = _outputArguments?.Value ?? Array.Empty<Argument>();
            var outputs = new List<object>(new object[declaredOutputs.Length]);

            var result = Call(context, objectId, inputs, outputs);

            foreach (var output in outputs)
            {
                outputArguments?.Add(new Variant(output));
            }

            return result;
        }

        protected virtual ServiceResult Call(ISystemContext context, NodeId objectId, IList<object> inputArguments,
            IList<object> outputArguments)
        {
            return OnCallMethod != null
                ? OnCallMethod(context, this, inputArguments, outputArguments)
                : StatusCodes.BadNotImplemented;
        }

        private void SetArgumentParent(PropertyState<Argument[]> arguments)
        {
            if (arguments != null)
            {
                arguments.Parent = this;

                if (NodeId.IsNull(arguments.ReferenceTypeId))
                {
                    arguments.ReferenceTypeId = ReferenceTypeIds.HasProperty;
                }
            }

            ChangeMasks |= NodeStateChangeMasks.Children;
        }
    }
}
