// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// Hands out ids from min to max and starts over at min after max.
    /// </summary>
    public sealed class NumberGenerator
    {
        private readonly object _root = new object();
        private readonly int _min;
        private readonly int _max;
        private int _salt;

        public NumberGenerator(int min, int max)
        {
            if (min > max)
                throw new ArgumentException("min must not exceed max.", nameof(min));
            _min = min;
            _max = max;
            _salt = new Random().Next(min, max);
        }

        public int NextId
        {
            get
            {
                lock (_root)
                {
                    _salt = _salt >= _max ? _min : _salt + 1;
                    return _salt;
                }
            }
        }
    }
}
