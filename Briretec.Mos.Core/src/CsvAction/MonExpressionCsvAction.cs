/*
 * Imports and exports scripted expressions as CSV rows and packs each expression's modules,
 * triggers and method arguments into single text cells. On import, GetItem finds or creates the
 * expression under a dotted group path. ModifyItem then applies the base settings, strips the
 * links of an existing expression and rebuilds them from the cells, and throws ArgumentException
 * at the first unparsable or unresolved entry. On export, ExportCore walks the group tree and
 * ModifyCsvRecord writes each expression in the same formats the import reads.
 */
using MoreLinq;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Method;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.CsvAction
{
    public sealed class MonExpressionCsvAction : MonLocalClientAccessCsvAction<IMonExpressionGroup, MonExpression, MonExpressionCsvImportArgs, MonCsvExpression>
    {

        /// <summary>
        /// Import and export share the trigger cell format: each trigger is a prefix, an ID, ':'
        /// and a value, ended by ';', for example "pt=Tick:1000;dt=OnLevel:Plant.Tank.Level;".
        /// </summary>
        public const string DATA_TRIGGER_STRING_PREFFIX = "dt=";
        public const string PERIODIC_TRIGGER_STRING_PREFFIX = "pt=";
        public const string TRIGGER_PROPERTY_SEPARATOR = ":";
        public const string TRIGGER_SEPARATOR = ";";

        /// <summary>
        /// Each argument in an argument cell is written as "n=Name:dt=DataType:desc='Text';". The
        /// data type prefix has the same text as the data trigger prefix but is only read inside
        /// argument cells.
        /// </summary>
        private string ARGUMENT_NAME_STRING_PREFFIX = "n=";
        private string ARGUMENT_DATATYPE_STRING_PREFFIX = "dt=";
        private string ARGUMENT_DESCRIPTION_STRING_PREFFIX = "desc=";
        private string ARGUMENT_DESCRIPTION_STRING_QUOTA = "'";


        protected override void ModifyItem(IMonContext target, MonExpression expression, MonExpressionCsvImportArgs importArgs, MonCsvExpression record, bool isNewItem)
        {
            // Shared record columns are applied first, and the rest of this method handles only
            // the expression-specific cells.
            base.ModifyItem(target, expression, importArgs, record, isNewItem);

            // For an existing expression, every trigger, module link and argument is removed
            // before parsing. The import therefore replaces these lists instead of merging into
            // them, and an empty cell leaves the list empty.
            if (!isNewItem)
            {
                expression.DeleteTriggers(expression.Triggers);
                expression.Exclude(expression.Modules);
                expression.DeleteMethodInputArguments(expression.InputArguments);
                expression.DeleteMethodOutputArguments(expression.OutputArguments);

            }

            if (!String.IsNullOrWhiteSpace(record.Modules))
            {
                // Entries are used exactly as written, so "A, B" looks up "A" and " B". Each entry
                // becomes a one-point path of type Module and is resolved through the script
                // manager.
                string[] providedPathes = record.Modules.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                List<MonModule> modules = new List<MonModule>();
                List<String> unsuccessfulPaths = new List<string>();
                foreach (string path in providedPathes)
                {
                    MonModule module = MonPathUtils.FindSimilarObject<MonModule>(new MonWeakPath(new List<MonWeakPathPoint> { new MonWeakPathPoint(new MonTextId(path), MonObjectType.Module) }), target.Context.ScriptManager);
                    // Missing modules are collected instead of thrown at once, so the error names
                    // all of them. The null placeholder never reaches Include because the check
                    // below throws first.
                    if (module == null)
                    {
                        unsuccessfulPaths.Add(path);
                    }
                    modules.Add(module);
                }
                if (unsuccessfulPaths.Any())
                {
                    throw new ArgumentException(String.Format(Properties.Resources.MonScriptManager_ImportCsv_UnableToFindModules, String.Join(", ", unsuccessfulPaths.ToArray())));
                }

                expression.Include(modules.ToArray());
            }

            if (!String.IsNullOrWhiteSpace(record.Triggers))
            {
                // A trigger that starts with neither prefix is skipped without error.
                string[] providedTriggers = record.Triggers.Split(new String[] { TRIGGER_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string provTrigg in providedTriggers)
                {
                    if (provTrigg.StartsWith(PERIODIC_TRIGGER_STRING_PREFFIX))
                    {
                        // Splitting on both the prefix and ':' with empty entries removed turns
                        // "pt=Tick:1000" into ["Tick", "1000"]. An extra ':' in the ID or value
                        // gives more than two parts and is rejected.
                        string[] triggerMainProperties = provTrigg.Split(new String[] { PERIODIC_TRIGGER_STRING_PREFFIX, TRIGGER_PROPERTY_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                        if (triggerMainProperties.Length != 2)
                        {
                            throw new ArgumentException(Properties.Resources.MonScriptManager_ImportCsv_InputStringHasSyntaxError);
                        }
                        uint interval;
                        // The interval must parse as an unsigned integer, so "-5" or "1.5" raises
                        // the syntax error.
                        if (uint.TryParse(triggerMainProperties[1], out interval))
                        {
                            expression.AddPeriodicTrigger(new MonTextId(triggerMainProperties[0]), interval);
                        }
                        else
                        {
                            throw new ArgumentException(Properties.Resources.MonScriptManager_ImportCsv_InputStringHasSyntaxError);
                        }
                    }
                    // A trigger string cannot start with both prefixes, so at most one of these
                    // two branches runs for each trigger.
                    if (provTrigg.StartsWith(DATA_TRIGGER_STRING_PREFFIX))
                    {
                        string[] triggerMainProperties = provTrigg.Split(new String[] { DATA_TRIGGER_STRING_PREFFIX, TRIGGER_PROPERTY_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
                        if (triggerMainProperties.Length != 2)
                        {
                            throw new ArgumentException(Properties.Resources.MonScriptManager_ImportCsv_InputStringHasSyntaxError);
                        }
                        List<MonWeakPathPoint> weakPointStorage = new List<MonWeakPathPoint>();
                        // The path "Plant.Tank.Level" becomes tag group points Plant and Tank
                        // followed by tag point Level. A single segment gives just a tag point,
                        // and a blank path such as "dt=T: " leaves the point list empty.
                        if (!String.IsNullOrWhiteSpace(triggerMainProperties[1]))
                        {
                            string[] pathArray = triggerMainProperties[1].Split(new String[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                            if (pathArray.Length > 1)
                            {
                                for (int i = 0; i < pathArray.Length - 1; i++)
                                {
                                    weakPointStorage.Add(new MonWeakPathPoint(new MonTextId(pathArray[i]), MonObjectType.TagGroup));
                                }
                            }
                            weakPointStorage.Add(new MonWeakPathPoint(new MonTextId(pathArray.Last()), MonObjectType.Tag));
                        }
                        // The path is looked up in the tag manager, and an unresolved path aborts
                        // the import with the path text in the message.
                        MonTag tag = MonPathUtils.FindSimilarObject<MonTag>(new MonWeakPath(weakPointStorage), target.Context.TagManager);
                        if (tag == null)
                        {
                            throw new ArgumentException(String.Format(Properties.Resources.ImportCsv_UnableToFindTagWithPath, triggerMainProperties[1]));
                        }

                        expression.AddDataTrigger(new MonTextId(triggerMainProperties[0]), tag);
                    }

                }
            }

            if (!String.IsNullOrWhiteSpace(record.InputArguments))
            {
                // SplitArguments rejoins descriptions that contain ';', so each element holds one
                // whole argument entry.
                string[] inputArgs = SplitArguments(record.InputArguments);
                foreach (string arg in inputArgs)
                {
                    string Name = MonStringUtils.GetStringInBetween(ARGUMENT_NAME_STRING_PREFFIX, ":", StringComparison.Ordinal, arg);
                    string dataType = MonStringUtils.GetStringInBetween(ARGUMENT_DATATYPE_STRING_PREFFIX, ":", StringComparison.Ordinal, arg);
                    string description = MonStringUtils.GetStringInBetween(ARGUMENT_DESCRIPTION_STRING_PREFFIX + ARGUMENT_DESCRIPTION_STRING_QUOTA, ARGUMENT_DESCRIPTION_STRING_QUOTA, StringComparison.Ordinal, arg);
                    // The data type text must be a key of MonDataType.DataTypes, which is the
                    // DataType.Name that export writes. An unknown name throws with that name in
                    // the message.
                    if (!MonDataType.DataTypes.ContainsKey(dataType))
                    {
                        throw new ArgumentException(String.Format(Properties.Resources.MonExpressionCsvAction_ModifyItem_DataTypeCantBeRecognized, dataType));
                    }
                    MonMethodInputArgument iarg = expression.AddMethodInputArgument(new MonTextId(Name));
                    iarg.DataType = MonDataType.DataTypes[dataType];
                    // A blank description leaves the description the new argument was created
                    // with.
                    if (!String.IsNullOrWhiteSpace(description))
                    {
                        iarg.Description = description;
                    }
                }
            }

            if (!String.IsNullOrWhiteSpace(record.OutputArguments))
            {
                // Output arguments are parsed exactly like the input arguments above but are added
                // as output arguments.
                string[] outputArgs = SplitArguments(record.OutputArguments);
                foreach (string arg in outputArgs)
                {
                    string Name = MonStringUtils.GetStringInBetween(ARGUMENT_NAME_STRING_PREFFIX, ":", StringComparison.Ordinal, arg);
                    string dataType = MonStringUtils.GetStringInBetween(ARGUMENT_DATATYPE_STRING_PREFFIX, ":", StringComparison.Ordinal, arg);
                    string description = MonStringUtils.GetStringInBetween(ARGUMENT_DESCRIPTION_STRING_PREFFIX + ARGUMENT_DESCRIPTION_STRING_QUOTA, ARGUMENT_DESCRIPTION_STRING_QUOTA, StringComparison.Ordinal, arg);
                    if (!MonDataType.DataTypes.ContainsKey(dataType))
                    {
                        throw new ArgumentException(String.Format(Properties.Resources.MonExpressionCsvAction_ModifyItem_DataTypeCantBeRecognized, dataType));
                    }
                    MonMethodOutputArgument oarg = expression.AddMethodOutputArgument(new MonTextId(Name));
                    oarg.DataType = MonDataType.DataTypes[dataType];
                    if (!String.IsNullOrWhiteSpace(description))
                    {
                        oarg.Description = description;
                    }
                }
            }
            // A blank Code cell stores an empty string and a blank Comment stores null, so this
            // import never sets Code to null.
            MonPropertyCallerInfo.Set(expression, nameof(expression.Code), !String.IsNullOrWhiteSpace(record.Code) ? record.Code : String.Empty);
            MonPropertyCallerInfo.Set(expression, nameof(expression.Comment), !string.IsNullOrWhiteSpace(record.Comment) ? record.Comment : null);
            // The value is taken as read; when the column is absent, the record's initializer has
            // already supplied the default size.
            MonPropertyCallerInfo.Set(expression, nameof(expression.ExecutionQueueSize), record.ExecutionQueueSize);
        }

        public override MonCsvExpression[] ExportCore(IMonExpressionGroup target)
        {
            List<MonCsvExpression> records = new List<MonCsvExpression>();

            // Walks pre-order from target through every nested group. Each record is filled
            // relative to target rather than to the group being visited, so nested rows get dotted
            // group paths that GetItem can rebuild on import.
            MonTreeUtils.DepthFirstAction(MonTreeTraversalOrder.PreOrder, target, x => x.Groups.Cast<IMonExpressionGroup>().ToArray(), x =>
            {
                foreach (MonExpression expression in x.Expressions)
                {
                    MonCsvExpression record = new MonCsvExpression();
                    ModifyCsvRecord(record, target, expression);
                    records.Add(record);
                }
            });
            return records.ToArray();
        }

        protected override void ModifyCsvRecord(MonCsvExpression record, IMonExpressionGroup group, MonExpression expression)
        {
            base.ModifyCsvRecord(record, group, expression);

            string expressionGroupPath = String.Empty;
            // The group cell stays empty for an expression that sits directly under the exported
            // group, and also when its parent is not a MonExpressionGroup.
            if (expression.Parent is MonExpressionGroup expressionParentGroup && group != expression.Parent)
            {
                expressionGroupPath = MonPathUtils.GetExpressionGroupRelativePath(group, expressionParentGroup, ".");
            }

            // Each module name gets a leading comma, and the leading commas are trimmed below:
            // modules A and B give ",A,B", then "A,B".
            List<String> modulesNames = expression.Modules.Select(module => module.Module.ID.Text).ToList();
            string modulesText = String.Empty;
            foreach (string modName in modulesNames)
            {
                modulesText += "," + modName;
            }

            string TriggersText = String.Empty;
            // Only periodic and data triggers are written, and any other trigger type is left out
            // of the cell. Each entry ends in ';' to match the import split.
            foreach (IMonExpressionTrigger trig in expression.Triggers)
            {
                if (trig is MonPeriodicTrigger ptrig)
                {
                    TriggersText += PERIODIC_TRIGGER_STRING_PREFFIX + ptrig.ID.Text + TRIGGER_PROPERTY_SEPARATOR + ptrig.Interval.ToString() + TRIGGER_SEPARATOR;
                    continue;
                }
                else if (trig is MonDataTrigger dtrig)
                {

                    // The tag path is written with '.' separators, the form the import splits back
                    // into tag groups and a tag.
                    TriggersText += DATA_TRIGGER_STRING_PREFFIX + dtrig.ID.Text + TRIGGER_PROPERTY_SEPARATOR + MonPathUtils.GetTagObviousPath(dtrig.Source, ".") + TRIGGER_SEPARATOR;
                }
            }

            string InputArgumentsText = String.Empty;
            foreach (IMonMethodInputArgument arg in expression.InputArguments)
            {
                InputArgumentsText += GetArgumentCsvText(arg);
            }

            string OutputArgumentsText = String.Empty;
            foreach (IMonMethodOutputArgument arg in expression.OutputArguments)
            {
                OutputArgumentsText += GetArgumentCsvText(arg);
            }

            record.ExpressionGroup = expressionGroupPath;
            record.Expression = expression.ID.Text;
            record.Modules = modulesText.TrimStart(",".ToCharArray());
            record.Code = expression.Code;
            record.Comment = expression.Comment;
            record.Triggers = TriggersText;
            record.InputArguments = InputArgumentsText;
            record.OutputArguments = OutputArgumentsText;
            record.ExecutionQueueSize = expression.ExecutionQueueSize;

        }

        private string[] SplitArguments(string text)
        {
            // A piece without a data type continues the previous argument's description.
            List<string> args = new List<string>();
            // Empty entries are kept when splitting on ';'.
            // "n=a:dt=Int32:desc='x;y';n=b:dt=String:desc='';" gives the pieces
            // "n=a:dt=Int32:desc='x", "y'", "n=b:dt=String:desc=''" and "". The pieces "y'" and ""
            // lack "dt=" and are glued back, which yields "n=a:dt=Int32:desc='x;y'" and
            // "n=b:dt=String:desc='';".
            foreach (string piece in text.Split(new String[] { ";" }, StringSplitOptions.None))
            {
                // A piece that contains "dt=" inside a description starts a new argument instead.
                // A first piece without "dt=" is kept as an argument of its own, and empty pieces
                // before the first argument are dropped.
                if (args.Count > 0 && !piece.Contains(ARGUMENT_DATATYPE_STRING_PREFFIX))
                {
                    args[args.Count - 1] += ";" + piece;
                }
                else if (piece.Length > 0)
                {
                    args.Add(piece);
                }
            }
            return args.ToArray();
        }

        private String GetArgumentCsvText(IMonMethodArgument argument)
        {
            // Produces one "n=ID:dt=TypeName:desc='Text';" entry, the format the import reads back
            // through SplitArguments.
            return ARGUMENT_NAME_STRING_PREFFIX + argument.ID.Text + TRIGGER_PROPERTY_SEPARATOR + ARGUMENT_DATATYPE_STRING_PREFFIX + argument.DataType.Name + TRIGGER_PROPERTY_SEPARATOR + ARGUMENT_DESCRIPTION_STRING_PREFFIX + ARGUMENT_DESCRIPTION_STRING_QUOTA + argument.Description + ARGUMENT_DESCRIPTION_STRING_QUOTA + TRIGGER_SEPARATOR;
        }

        protected override MonCsvActionItem<MonExpression> GetItem(IMonExpressionGroup target, MonExpressionCsvImportArgs csvImportArgs, MonCsvExpression record)
        {
            MonTextId expressionId = new MonTextId(record.Expression);
            IMonExpressionGroup group = target;
            // A blank group cell places the expression directly in target; otherwise the dotted
            // path is passed to GetOrCreateGroup relative to target.
            if (!String.IsNullOrWhiteSpace(record.ExpressionGroup))
            {
                group = MonMosUtils.GetOrCreateGroup(target, record.ExpressionGroup, ".");
            }

            // The factory creates the expression in the resolved group, not in target, under the
            // ID from the Expression cell.
            return MonMosUtils.CreateItemIfNotExist(group, expressionId, id =>
            {
                return group.CreateExpression(expressionId);
            });
        }
    }
}
