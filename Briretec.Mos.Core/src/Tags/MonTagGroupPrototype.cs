/*
 * Describes a tag group prototype that is built either from an existing group or from JSON through
 * the private constructor. It creates new groups under either a parent group or the tag manager,
 * and splits its child prototypes into a group array and a tag array.
 */
using System;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Tags
{
    public sealed class MonTagGroupPrototype : MonObjectPrototype<IMonTagGroup, MonTagGroup, MonTextId>
    {
        internal MonTagGroupPrototype([NotNull] MonTagGroup original, MonPrototypeSettings settings) : base(original, settings)
        {
        }

        [JsonConstructor]
        private MonTagGroupPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonTagGroup CreateObject(IMonTagGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            // The new group is created through whichever owner type is given; any other owner
            // throws ArgumentException whose message is just the text "owner".
            return owner switch
            {
                MonTagGroup group => group.CreateGroupInternal(newId, options),
                MonTagManager tagManager => tagManager.CreateGroupInternal(newId, options),
                _ => throw new ArgumentException(nameof(owner)),
            };
        }

        [JsonIgnore]
        public MonTagGroupPrototype[] GroupPrototypes
        {
            get
            {
                // A prototype with no children yields an empty array rather than null.
                if (ChildPrototypes == null)
                {
                    return Array.Empty<MonTagGroupPrototype>();
                }

                // Filters by runtime type and builds a new array on every read; JsonIgnore keeps
                // these derived views out of the serialized form.
                return ChildPrototypes.OfType<MonTagGroupPrototype>().ToArray();
            }
        }

        [JsonIgnore]
        public MonTagPrototype[] TagPrototypes
        {
            get
            {
                if (ChildPrototypes == null)
                {
                    return Array.Empty<MonTagPrototype>();
                }

                return ChildPrototypes.OfType<MonTagPrototype>().ToArray();
            }
        }
    }
}
