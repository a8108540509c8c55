/*
 * Hands out one shared request-number generator, built lazily: over the whole Int32 range while
 * UseFullRange is true, or from 0 to Int32.MaxValue otherwise.
 */
using Lextm.SharpSnmpLib.Messaging;
using System;

namespace Briretec.Mos.Devices.Runtime.Snmp.Block
{
    public static class MonRequestCounter
    {
        public static bool UseFullRange { get; set; } = true;
        /// <summary>
        /// The flag is read on each access, so changing it switches callers to the other generator,
        /// and each generator keeps its own count.
        /// </summary>
        public static NumberGenerator RequestCounter => UseFullRange ? RequestCounterFullRange.Value : RequestCounterPositive.Value;
        private static readonly Lazy<NumberGenerator> RequestCounterFullRange = new Lazy<NumberGenerator>(() => new NumberGenerator(Int32.MinValue, Int32.MaxValue));
        private static readonly Lazy<NumberGenerator> RequestCounterPositive = new Lazy<NumberGenerator>(() => new NumberGenerator(0, Int32.MaxValue));
    }
}
