/*
 * Keeps a module's source code in a prototype so that a matching module can be built again later.
 * The internal constructor copies Code from a live module. The JSON constructor passes only the
 * id, child prototypes and settings to the base, so Code is left for deserialization to fill. When
 * a new object is made, CreateObject has the owning script manager build the module, and Fill then
 * copies the stored state into it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;
using PostSharp.Patterns.Model;

namespace Briretec.Mos.Core.Scripts
{
    public sealed class MonModulePrototype : MonObjectPrototype<MonScriptManager, MonModule, MonTextId>, IMonScriptPrototype
    {
        #region Синхронизированные свойства и события

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [NotifyPropertyChanged]
        public string Code
        {
            get => _code;
            set => _code = value;
        }

        #endregion

        internal MonModulePrototype(MonModule original, MonPrototypeSettings settings) : base(original, settings)
        {
            Code = original.Code;
        }

        [JsonConstructor]
        private MonModulePrototype(MonTextId originalId, [CanBeNull] IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonModule CreateObject(MonScriptManager owner, MonTextId newId, MonInstanceOptions options)
        {
            return owner.CreateModuleInternal(newId, options);
        }

        protected override void Fill(MonModule newObject)
        {
            // The base state is filled in first, and then the module's code is set.
            base.Fill(newObject);
            newObject.Code = Code;
        }

        private string _code;
    }
}
