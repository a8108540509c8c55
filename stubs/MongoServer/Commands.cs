// Stand-in MongoDB server for runs of this project (a small server written for it, no MongoDB code):
// the wire protocol and the commands the MongoDB store sends, over documents held in memory.
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;

namespace MongoServer
{
    /// <summary>
    /// The commands, over collections held in memory by "database.collection": hello (isMaster),
    /// createIndexes (accepted; no index is kept), update with replacement documents or the
    /// operators $set, $setOnInsert, $min, $max and $inc (upserts too) and find; filters match
    /// fields by equality. Any other command fails as MongoDB fails an unknown one.
    /// </summary>
    public sealed class Commands
    {
        private readonly Dictionary<string, List<BsonDocument>> _collections = new Dictionary<string, List<BsonDocument>>();
        private int _connectionId;

        public BsonDocument Run(string database, BsonDocument command)
        {
            var name = command.GetElement(0).Name;
            lock (_collections)
            {
                switch (name)
                {
                    case "hello":
                    case "isMaster":
                        return new BsonDocument
                        {
                            { "helloOk", true },
                            { name == "hello" ? "isWritablePrimary" : "ismaster", true },
                            { "connectionId", ++_connectionId },
                            { "maxWireVersion", 17 },
                            { "ok", 1.0 }
                        };
                    case "createIndexes":
                        return new BsonDocument("ok", 1.0);
                    case "update":
                        return Update(Collection(database + "." + command[0].AsString), command["updates"].AsBsonArray);
                    case "find":
                        var ns = database + "." + command[0].AsString;
                        var filter = command.GetValue("filter", new BsonDocument()).AsBsonDocument;
                        return new BsonDocument
                        {
                            { "cursor", new BsonDocument { { "firstBatch", new BsonArray(Collection(ns).Where(x => Matches(x, filter))) }, { "id", 0L }, { "ns", ns } } },
                            { "ok", 1.0 }
                        };
                    default:
                        return new BsonDocument { { "ok", 0.0 }, { "errmsg", $"no such command: '{name}'" }, { "code", 59 }, { "codeName", "CommandNotFound" } };
                }
            }
        }

        private List<BsonDocument> Collection(string ns)
        {
            if (!_collections.TryGetValue(ns, out var documents))
                _collections[ns] = documents = new List<BsonDocument>();
            return documents;
        }

        /// <summary>
        /// Each statement replaces or updates the first document its filter matches, keeping its
        /// _id; with upsert and no match, the replacement, or the filter's fields updated, is
        /// inserted with the filter's _id or a new one.
        /// </summary>
        private static BsonDocument Update(List<BsonDocument> documents, BsonArray updates)
        {
            int matched = 0, modified = 0;
            var upserted = new BsonArray();
            for (var i = 0; i < updates.Count; i++)
            {
                var update = updates[i].AsBsonDocument;
                var replacement = update["u"].AsBsonDocument;
                var operators = replacement.Names.Any(x => x.StartsWith("$"));
                if (operators && replacement.Names.Any(x => !Operators.Contains(x)))
                    return new BsonDocument { { "ok", 0.0 }, { "errmsg", "only the update operators " + string.Join(", ", Operators) + " are served" }, { "code", 9 }, { "codeName", "FailedToParse" } };

                var filter = update["q"].AsBsonDocument;
                var index = documents.FindIndex(x => Matches(x, filter));
                if (operators)
                {
                    var inserted = index < 0;
                    if (inserted && !update.GetValue("upsert", false).ToBoolean())
                        continue;
                    var document = inserted ? new BsonDocument("_id", filter.GetValue("_id", ObjectId.GenerateNewId())).Merge(filter) : documents[index];
                    var before = document.DeepClone();
                    Apply(document, replacement, inserted);
                    if (inserted)
                    {
                        documents.Add(document);
                        upserted.Add(new BsonDocument { { "index", i }, { "_id", document["_id"] } });
                    }
                    else
                    {
                        matched++;
                        if (!document.Equals(before))
                            modified++;
                    }
                }
                else if (index >= 0)
                {
                    var document = new BsonDocument("_id", documents[index]["_id"]).Merge(replacement);
                    matched++;
                    if (!document.Equals(documents[index]))
                        modified++;
                    documents[index] = document;
                }
                else if (update.GetValue("upsert", false).ToBoolean())
                {
                    var id = replacement.GetValue("_id", filter.GetValue("_id", ObjectId.GenerateNewId()));
                    documents.Add(new BsonDocument("_id", id).Merge(replacement));
                    upserted.Add(new BsonDocument { { "index", i }, { "_id", id } });
                }
            }

            var result = new BsonDocument { { "n", matched + upserted.Count }, { "nModified", modified } };
            if (upserted.Count > 0)
                result["upserted"] = upserted;
            result["ok"] = 1.0;
            return result;
        }

        private static readonly string[] Operators = { "$set", "$setOnInsert", "$min", "$max", "$inc" };

        /// <summary>
        /// Applies the operators to the document; a path such as vsamples.3 names an array slot.
        /// $setOnInsert applies only to an inserted document; $min and $max set a missing field.
        /// </summary>
        private static void Apply(BsonDocument document, BsonDocument update, bool inserted)
        {
            foreach (var op in update)
            {
                foreach (var field in op.Value.AsBsonDocument)
                {
                    var names = field.Name.Split('.');
                    BsonValue parent = document;
                    for (var i = 0; i < names.Length - 1; i++)
                        parent = parent is BsonArray array ? array[int.Parse(names[i])] : parent.AsBsonDocument[names[i]];
                    var name = names[names.Length - 1];
                    BsonValue current = parent is BsonArray slots ? slots[int.Parse(name)] : parent.AsBsonDocument.GetValue(name, null);
                    BsonValue value;
                    switch (op.Name)
                    {
                        case "$setOnInsert":
                            if (!inserted)
                                continue;
                            value = field.Value;
                            break;
                        case "$min":
                            value = current == null || field.Value.CompareTo(current) < 0 ? field.Value : current;
                            break;
                        case "$max":
                            value = current == null || field.Value.CompareTo(current) > 0 ? field.Value : current;
                            break;
                        case "$inc":
                            value = current == null ? field.Value : current.IsInt32 && field.Value.IsInt32 ? current.AsInt32 + field.Value.AsInt32 : (BsonValue) (current.ToDouble() + field.Value.ToDouble());
                            break;
                        default:
                            value = field.Value;
                            break;
                    }
                    if (parent is BsonArray target)
                        target[int.Parse(name)] = value;
                    else
                        parent.AsBsonDocument[name] = value;
                }
            }
        }

        private static bool Matches(BsonDocument document, BsonDocument filter)
        {
            return filter.All(x => document.TryGetValue(x.Name, out var value) && value.Equals(x.Value));
        }
    }
}
