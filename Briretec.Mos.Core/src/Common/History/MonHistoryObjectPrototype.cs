/*
 * Copies an object's history access rights into a prototype and writes them back onto each object
 * the prototype later recreates. The base prototypes handle the typed-value and
 * local-client-access state around this.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.Common.History
{
    public abstract class MonHistoryObjectPrototype<TOwner, TObject, TID> : MonLocalClientAccessObjectPrototype<TOwner, TObject, TID>, IMonHistoryObjectPrototype
        where TOwner : IMonTrackingObject, IMonContextDependent
        where TObject : IMonHistoryObject, IMonUniqueObject<TID>, IMonTypedValueObject
        where TID : MonIdBase {
        protected MonHistoryObjectPrototype(TObject original, MonPrototypeSettings settings) : base(original, settings) {
            this.HistoryAccessRights = original.HistoryAccessRights;
        }

        /// <summary>
        /// The id-based constructor leaves HistoryAccessRights at its default value unless it is
        /// set afterwards.
        /// </summary>
        protected MonHistoryObjectPrototype(TID originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings) {}

        protected override void Fill(TObject newObject) {
            // Base state, including data type and strictness, is filled before the rights are
            // copied.
            base.Fill(newObject);
            newObject.HistoryAccessRights = this.HistoryAccessRights;
        }

        private MonHistoryAccessRights _historyAccessRights;

        public MonHistoryAccessRights HistoryAccessRights {
            get { return this._historyAccessRights; }
            set { this._historyAccessRights = value; }
        }
    }
}
