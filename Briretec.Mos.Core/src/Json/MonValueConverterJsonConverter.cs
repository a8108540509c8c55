/*
 * Base class for value-converter JSON writers. Subclasses override WriteJsonCore to add their
 * fields inside the object that MonObjectJsonConverter writes. Reading hands off to the
 * serializer, and CanConvert always throws NotSupportedException.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Json
{
    public abstract class MonValueConverterJsonConverter : MonObjectJsonConverter
    {
        #region Variables

        protected string assembly;
        protected string type;

        #endregion
        #region Protected Methods

        /// <summary>
        /// Empty here, so a subclass that calls the base adds nothing more by doing so.
        /// </summary>
        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {

        }

        #endregion

        #region Overrides



        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
           return serializer.Deserialize(reader);
        }

        public override bool CanConvert(Type objectType)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
