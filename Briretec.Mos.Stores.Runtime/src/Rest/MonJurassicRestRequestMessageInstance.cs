/*
 * Holds a REST request body and a header map that scripts reach as the body and headers
 * properties. Both constructors create a separate header map for each instance and register the
 * attributed members.
 */
using Jurassic;
using Jurassic.Library;
using Briretec.Mos.Core.Runtime.Scripts.Instances;

namespace Briretec.Mos.Stores.Runtime.Rest
{
    public sealed class MonJurassicRestRequestMessageInstance : ObjectInstance
    {
        private readonly MonJurassicStringMap _headers;

        public const string REFERENCE_NAME = "RestRequestMessage";

        public MonJurassicRestRequestMessageInstance(ScriptEngine engine) : base(engine)
        {
            _headers = new MonJurassicStringMap(Engine);
            PopulateFunctions();
            PopulateFields();
        }

        public MonJurassicRestRequestMessageInstance(ObjectInstance prototype) : base(prototype)
        {
            _headers = new MonJurassicStringMap(Engine);
            PopulateFunctions();
            PopulateFields();
        }

        [JSProperty(Name = "body")]
        public string Body { get; set; }

        /// <summary>
        /// Read-only: scripts change headers through the map but cannot replace it.
        /// </summary>
        [JSProperty(Name = "headers")]
        public MonJurassicStringMap Headers => _headers;
    }
}
