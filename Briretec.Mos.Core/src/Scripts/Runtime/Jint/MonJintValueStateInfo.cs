/*
 * Status, value and time of a value; value starts as the double 0.0 and time as the UTC moment the
 * object was created.
 */
using System;

namespace Briretec.Mos.Core.Scripts.Runtime.Jint
{
    public sealed class MonJintValueStateInfo
    {
        #region Public Properties

        public int status { get; set; }

        public object value { get; set; } = 0.0;

        public DateTime time { get; set; } = DateTime.UtcNow;

        #endregion
    }
}
