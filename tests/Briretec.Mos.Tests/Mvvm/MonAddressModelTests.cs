using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Administrator.Mvvm.Tags.Addresses.Model;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Xunit;

namespace Briretec.Mos.Tests.Mvvm
{
    /// <summary>
    /// The address models with which the administrator edits a tag's store address: built from the
    /// address, edited field by field under the address's rules, turned back into an address.
    /// </summary>
    public class MonAddressModelTests
    {
        private static IMonConnectorAddressPrototype Parse(MonConnectorType connector, string text)
        {
            return MonConnectorAddressParser.Get(connector).Parse(text, MonPrototypeSettings.Deep);
        }

        private static MonJPathAddressModel JPathModel(List<string> changes)
        {
            var model = new MonJPathAddressModel((MonJsonPathDataAddressPrototype)Parse(MonConnectorType.Rest,
                "jpath=\"$.pumps[0]\", jvalue=\"value\", jtime=\"ts\"@Double"));
            model.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            return model;
        }

        [Fact]
        public void PathTheRulesRefuseShowsTheErrorAndIsNotSet()
        {
            var changes = new List<string>();
            var model = JPathModel(changes);

            var error = Assert.Throws<MonValidationException>(() => model.Path = "$.pumps[");

            Assert.Equal("The JSON path has an invalid format", error.Message);
            Assert.Equal(nameof(model.Path), error.PropertyInfo.Name);
            Assert.Equal("$.pumps[0]", model.Path);
            Assert.Empty(changes);
        }

        [Fact]
        public void BlankValuePathIsRefused()
        {
            var model = JPathModel(new List<string>());

            var error = Assert.Throws<MonValidationException>(() => model.ValuePath = " ");

            Assert.Equal("Value Path can't be blank.", error.Message);
            Assert.Equal("value", model.ValuePath);
        }

        [Fact]
        public void XmlAddressWithABadPathGivesNoModel()
        {
            var address = (MonXmlPathDataAddressPrototype)Parse(MonConnectorType.Rest, "xpath=\"/data[\", xvalue=\".\"");

            var error = Assert.Throws<MonValidationException>(() => new MonXPathAddressModel(address));

            Assert.Equal("The XPath has an invalid format", error.Message);
        }

        [Theory]
        [InlineData("jpath=\"$.pumps[0]\", jvalue=\"value\", jtime=\"ts\"@Double", "$.pumps[1]",
            "jpath=\"$.pumps[1]\", jvalue=\"value\", jtime=\"ts\"@Double")]
        [InlineData("xpath=\"/pumps/pump[1]\", xvalue=\".\", q=\"Timestamp\"@Int", "/pumps/pump[2]",
            "xpath=\"/pumps/pump[2]\", xvalue=\".\", q=\"Timestamp\"@Int")]
        public void ValidPathGivesBackTheAddressWithTheNewPath(string text, string path, string expected)
        {
            var address = Parse(MonConnectorType.Rest, text);
            var changes = new List<string>();
            MonConnectorAddressModelBase model = address is MonJsonPathDataAddressPrototype json
                ? new MonJPathAddressModel(json)
                : new MonXPathAddressModel((MonXmlPathDataAddressPrototype)address);
            model.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            ((IMonCommonPathDataAddress)model).Path = path;

            var back = model.GetAddress();
            Assert.IsType(address.GetType(), back);
            Assert.Equal(Parse(MonConnectorType.Rest, expected), back);
            Assert.Equal(new[] { "Path" }, changes);
        }

        [Fact]
        public void ColumnNamedAsTheFieldOrAnotherColumnIsRefused()
        {
            var model = new MonColumnarAddressModel((IMonColumnarAddressPrototype)Parse(MonConnectorType.Postgres,
                "cs=\"line='A', unit=3\", v=\"temperature\"@Double"));
            var unit = model.ColumnSetCollection.Single(x => x.Name == "unit");

            Assert.Contains("must not match the key name", Assert.ThrowsAny<ArgumentException>(() => unit.Name = "temperature").Message);
            Assert.Contains("already exists", Assert.ThrowsAny<ArgumentException>(() => unit.Name = "line").Message);
            unit.Name = "unit";

            Assert.Equal("unit", unit.Name);
        }

        [Fact]
        public void EditedColumnarAddressComesBackWithItsFieldAndKeys()
        {
            var model = new MonColumnarAddressModel((IMonColumnarAddressPrototype)Parse(MonConnectorType.Postgres,
                "cs=\"line='A', unit=3\", v=\"temperature, byIndex, 2\", q=\"Timestamp\"@Int"));

            model.FieldName = "pressure";
            var key = model.AddKey(MonExpressionValueType.Long);
            model.RemoveTag(model.ColumnSetCollection.Single(x => x.Name == "line"));

            Assert.Equal("key1", key.Name);
            var back = Assert.IsType<MonPostgresColumnarAddressPrototype>(model.GetAddress());
            Assert.Equal(Parse(MonConnectorType.Postgres, "cs=\"unit=3, key1=1L\", v=\"pressure, byIndex, 2\", q=\"Timestamp\"@Int"), back);
        }

        [Fact]
        public void EditedVariableAddressComesBackWithItsIdent()
        {
            var model = new MonVariableAddressModel((IMonVariableAddressPrototype)Parse(MonConnectorType.Odbc,
                "var=\"temperature\"@Int"));

            model.Ident = "pressure";

            var back = Assert.IsType<MonOdbcVariablePrototype>(model.GetAddress());
            Assert.Equal(Parse(MonConnectorType.Odbc, "var=\"pressure\"@Int"), back);
        }
    }
}
