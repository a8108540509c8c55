/*
 * Exposes REST request headers or query parameters to Scriban as name-keyed items. Static Get and
 * Set pick the collection from the text of the template node being evaluated. They act only under
 * ctx.headers, context.headers, ctx.query_params or context.query_params; elsewhere Get returns
 * null and Set does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel.Collections;
using Scriban;
using Scriban.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Class is for the STL template collections.
    /// </summary>
    public class MonScribanRestCollection : ScriptObject
    {
        /// <summary>
        /// Created through the private constructor, so this shared instance has no backing
        /// collection.
        /// </summary>
        public static readonly MonScribanRestCollection Instance = new();

        private readonly MonHashedCollectionInternal<string, MonRestRequestIndexedItem> _collection;


        private MonScribanRestCollection()
        {
        }


        public MonScribanRestCollection(IEnumerable<(string name, string value, bool isContent)> collection)
        {
            if (collection is null)
            {
                throw new ArgumentNullException(nameof(collection));
            }


            // Tuple members are taken by position: name, value, then the content flag.
            var items = collection.Select(itm => new MonRestRequestIndexedItem(itm.Item1, itm.Item2, itm.Item3)).ToArray();
            // Keys are compared with StringComparer.Ordinal, so "Accept" and "accept" are
            // different entries.
            _collection = new MonHashedCollectionInternal<string, MonRestRequestIndexedItem>(this, item =>
            {
                return item.Key;
            }, items, StringComparer.Ordinal);
        }


        private static MonHashedCollectionInternal<string, MonRestRequestIndexedItem> GetTargetCollection(MonTemplateContext context)
        {
            var str = context.CurrentNode.ToString();
            // For example, a node reading ctx.headers.accept resolves to the Headers collection of
            // the current MonScribanRestContext.
            if (str?.StartsWith("ctx.headers") == true || str?.StartsWith("context.headers") == true)
            {
                return context.GetScriban<MonScribanRestContext>().Headers._collection;
            }
            if (str?.StartsWith("ctx.query_params") == true || str?.StartsWith("context.query_params") == true)
            {
                return context.GetScriban<MonScribanRestContext>().QueryParams._collection;
            }
            return null;
        }


        public static string Get(MonTemplateContext context, string key)
        {
            var collection = GetTargetCollection(context);
            var ri = collection?.GetItem(key);

            return ri?.Value;
        }


        public static void Set(MonTemplateContext context, string key, string value)
        {
            var collection = GetTargetCollection(context);
            // Only an existing item is changed; an unknown key is ignored.
            var ri = collection?.GetItem(key);
            if (ri is not null)
            {
                ri.Value = value;
            }
        }

        /// <summary>
        /// Hidden from templates, so only .NET callers use it to read back each item's final name,
        /// value and content flag.
        /// </summary>
        [ScriptMemberIgnore]
        public IEnumerable<(string name, string value, bool isContent)> GetItems()
        {
            return _collection.Select(x => (x.Key, x.Value, x.IsContent));
        }
    }
}
