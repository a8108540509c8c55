using System;
using System.Linq;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Tags;
using Xunit;

namespace Briretec.Mos.Tests.Core.CsvAction
{
    /// <summary>
    /// Tags come in from CSV through the tag manager's import (a recorded transaction, as the
    /// client sends it) and go out through its export.
    /// </summary>
    [Collection(MonTestContext.CollectionName)]
    public class MonTagCsvActionTests
    {
        internal const string Header =
            "\"Tag Group\",\"Tag\",\"Device Group\",\"Device\",\"Address\",\"Permissions\",\"Update Rate\",\"Access\",\"Converter\",\"Comment\",\"ChangeTrigger\",\"History Access\",\"DataType\",\"Strict\"\r\n";

        private static MonTestContext CreateContext()
        {
            var context = MonTestContext.CreateDefault(Guid.NewGuid());
            MonTestContext.Call(context.SecurityManager, nameof(MonSecurityManager.CreateRole), new MonTextId("Operator"));
            return context;
        }

        internal static string Row(string group, string tag, string device, string permissions, string updateRate, string converter, string comment) =>
            $"\"{group}\",\"{tag}\",\"\",\"{device}\",\"\",\"{permissions}\",\"{updateRate}\",\"Read\",\"{converter}\",\"{comment}\",\"StatusValue\",\"None\",\"DOUBLE\",\"True\"\r\n";

        private static void Import(MonTestContext context, string text) =>
            MonTestContext.Call(context.TagManager, nameof(MonTagManager.ImportCsv), text, new MonTagsCsvImportArgs());

        [Fact]
        public void ImportedTagsExportAsTheyCame()
        {
            string text = Header +
                "\"\",\"T1\",\"\",\"\",\"\",\"Operator:1;\",\"1000\",\"Read\",\"LIN (100;0;20;4)\",\"boiler\",\"StatusValue\",\"Read\",\"DOUBLE\",\"True\"\r\n" +
                "\"Plant.Hall\",\"T2\",\"\",\"\",\"\",\"\",\"500\",\"Read, Write\",\"\",\"\",\"StatusValueTimestamp\",\"None\",\"INT\",\"False\"\r\n";
            var context = CreateContext();

            Import(context, text);

            MonTag t1 = Assert.Single(context.TagManager.Tags);
            Assert.Equal("T1", t1.ID.Text);
            Assert.Equal(MonDataType.Double, t1.DataType);
            Assert.Equal(1000u, t1.UpdateRate);
            Assert.Equal("boiler", t1.Comment);
            Assert.Equal("LIN (100;0;20;4)", t1.ValueConverter.DisplayText);
            Assert.Equal("Operator", Assert.Single(t1.LocalPermissions).Role.ID.Text);
            MonTag t2 = Assert.Single(context.TagManager.Groups.Single().Groups.Single().Tags);
            Assert.Equal(MonTagAccessRights.Read | MonTagAccessRights.Write, t2.AccessRights);
            Assert.False(t2.IsStrict);

            Assert.Equal(text, MonTagManager.ExportCsv(context.TagManager));
        }

        [Fact]
        public void ABadRecordRefusesTheWholeImport()
        {
            var context = CreateContext();
            string text = Header +
                Row("Plant", "T1", "", "", "1000", "", "") +
                "\"Plant\",\"T2\",\"Line1\",\"PLC.Sub\",\"\",\"\",\"1000\",\"Read\",\"\",\"\",\"StatusValue\",\"None\",\"DOUBLE\",\"True\"\r\n";

            var error = Assert.Throws<ArgumentException>(() => Import(context, text));

            Assert.Equal("Failed to parse data, error at line 1: Unable to find device 'Line1.PLC.Sub'.", error.Message);
            Assert.Empty(context.TagManager.Groups);
            Assert.Empty(context.TagManager.Tags);
        }

        [Fact]
        public void TheUpdateRateIsKeptWithinItsLimits()
        {
            var context = CreateContext();

            Import(context, Header +
                Row("", "Fast", "", "", "5", "", "") +
                Row("", "Slow", "", "", "20000000", "", "") +
                Row("", "Off", "", "", "0", "", ""));

            var rates = context.TagManager.Tags.ToDictionary(x => x.ID.Text, x => x.UpdateRate);
            Assert.Equal(10u, rates["Fast"]);
            Assert.Equal(10800000u, rates["Slow"]);
            Assert.Equal(0u, rates["Off"]);
        }

        [Fact]
        public void AReimportUpdatesTheTagAndReplacesWhatItHeld()
        {
            var context = CreateContext();
            Import(context, Header + Row("Plant", "T1", "", "Operator:1;", "1000", "DIV 4", "boiler"));
            MonTag tag = context.TagManager.Groups.Single().Tags.Single();

            Import(context, Header + Row("Plant", "T1", "", "", "2000", "", ""));

            Assert.Same(tag, Assert.Single(context.TagManager.Groups.Single().Tags));
            Assert.Equal(2000u, tag.UpdateRate);
            Assert.Null(tag.ValueConverter);
            Assert.Empty(tag.LocalPermissions);
            Assert.Null(tag.Comment);
        }
    }
}
