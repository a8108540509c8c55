using System;
using System.Linq;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Pgsql.DataAddresses;
using Xunit;

namespace Briretec.Mos.Tests.Stores
{
    /// <summary>
    /// The data addresses of the connectors: read from their text, checked by the validation rules
    /// on their properties (those the setter validation runs), written back to the same text.
    /// </summary>
    public class MonConnectorAddressTests
    {
        private static readonly MonPrototypeSettings Settings = MonPrototypeSettings.Deep;

        /// <summary>
        /// Runs the validation rules of a property on a value, as the property setter does.
        /// </summary>
        private static void Validate(object owner, string property, object value)
        {
            foreach (var rule in owner.GetType().GetPropertyAttributesEx<MonPropertyValidationAttribute>(property, true))
                rule.CreateValidatorInstance().ValidateValue(owner, value);
        }

        [Fact]
        public void ColumnarAddressIsReadCheckedAndWrittenBack()
        {
            var parser = MonConnectorAddressParser.Get(MonConnectorType.Postgres);

            var address = Assert.IsType<MonPostgresColumnarAddressPrototype>(
                parser.Parse("cs=\"line='A', unit=3\", v=\"temperature, byIndex, 2\", q=\"Timestamp\"@Int", Settings));

            Assert.Equal(new[] { "line", "unit" }, address.ColumnSet.Columns.Select(x => x.Name).OrderBy(x => x));
            Assert.Equal("A", address.ColumnSet.Columns.Single(x => x.Name == "line").Value);
            Assert.Equal(3, address.ColumnSet.Columns.Single(x => x.Name == "unit").Value);
            Assert.Equal("temperature", address.FieldName);
            Assert.Equal(MonDataSetAddressCursorMode.ByIndex, address.CursorMode);
            Assert.Equal(2, address.RowIndex);
            Assert.Equal(MonConnectorAddressQualifier.Timestamp, address.Qualifier);
            Assert.Same(MonDataType.Int, address.DataType);

            Validate(address, nameof(address.ColumnSet), address.ColumnSet);
            Validate(address, nameof(address.FieldName), address.FieldName);
            Validate(address, nameof(address.Qualifier), address.Qualifier);
            Validate(address, nameof(address.DataType), address.DataType);

            var again = parser.Parse(address.ToString(), Settings);
            Assert.Equal(address, again);
            Assert.Equal(address.GetHashCode(), again.GetHashCode());
        }

        [Fact]
        public void PathAddressIsReadCheckedAndWrittenBack()
        {
            var parser = MonConnectorAddressParser.Get(MonConnectorType.Rest);

            var address = Assert.IsType<MonJsonPathDataAddressPrototype>(
                parser.Parse("jpath=\"$.items[0]\", jvalue=\"value\", jtime=\"ts\"@Double", Settings));

            Assert.Equal(MonPathAddressType.JPath, address.PathType);
            Assert.Equal("$.items[0]", address.Path);
            Assert.Equal("value", address.ValuePath);
            Assert.Null(address.StatusPath);
            Assert.Equal("ts", address.TimestampPath);
            Assert.Equal(MonConnectorType.Rest, address.ConnectorType);

            Validate(address, nameof(address.Path), address.Path);
            Validate(address, nameof(address.ValuePath), address.ValuePath);
            Validate(address, nameof(address.TimestampPath), address.TimestampPath);
            Validate(address, nameof(address.DataType), MonDataType.DoubleArray);

            var again = parser.Parse(address.ToString(), Settings);
            Assert.Equal(address, again);
            Assert.Equal(address.GetHashCode(), again.GetHashCode());

            // An XML address of the same paths is another address.
            var xml = parser.Parse("xpath=\"$.items[0]\", xvalue=\"value\", xtime=\"ts\"@Double", Settings);
            Assert.IsType<MonXmlPathDataAddressPrototype>(xml);
            Assert.NotEqual<IMonConnectorAddressPrototype>(address, xml);
        }

        [Theory]
        [InlineData(MonConnectorType.Postgres, "")]
        [InlineData(MonConnectorType.Postgres, "v=\"a\", var=\"b\"")]
        [InlineData(MonConnectorType.Postgres, "jpath=\"$\", jvalue=\"value\"")]
        [InlineData(MonConnectorType.Rest, "jpath=\"$\", xvalue=\"value\"")]
        [InlineData(MonConnectorType.Postgres, "v=\"a, sideways\"")]
        [InlineData(MonConnectorType.Postgres, "v=\"a, byIndex, first\"")]
        [InlineData(MonConnectorType.Postgres, "v=\"a\"@Nothing")]
        [InlineData(MonConnectorType.Postgres, "v=\"a\", where=\"b\"")]
        [InlineData(MonConnectorType.Odbc, "v=\"a\", q=\"always\"")]
        public void BadAddressTextIsRefused(MonConnectorType connector, string text)
        {
            Assert.ThrowsAny<ArgumentException>(() => MonConnectorAddressParser.Get(connector).Parse(text, Settings));
        }

        [Fact]
        public void AddressBreakingItsRulesIsRefused()
        {
            var columnar = (IMonColumnarAddressPrototype)MonConnectorAddressParser.Get(MonConnectorType.Postgres)
                .Parse("cs=\"line='A'\", v=\"value\"", Settings);

            // A column may not be named as the field, whichever of the two is set last.
            Assert.ThrowsAny<ArgumentException>(() => Validate(columnar, nameof(columnar.FieldName), "line"));
            Assert.ThrowsAny<ArgumentException>(() => Validate(columnar, nameof(columnar.ColumnSet),
                new MonColumnSet(new[] { new MonColumnInfo("value", 1) })));
            // PostgreSQL takes no tag qualifier, and a blank field name is no field.
            Assert.ThrowsAny<ArgumentException>(() => Validate(columnar, nameof(columnar.Qualifier), MonConnectorAddressQualifier.Tag));
            Assert.ThrowsAny<ArgumentException>(() => Validate(columnar, nameof(columnar.FieldName), " "));

            var path = (IMonPathDataAddressPrototype)MonConnectorAddressParser.Get(MonConnectorType.Rest)
                .Parse("xpath=\"/data\", xvalue=\".\"", Settings);
            Assert.ThrowsAny<ArgumentException>(() => Validate(path, nameof(path.Path), "/data[")); 
            // Arrays are read only from JSON documents.
            Assert.ThrowsAny<ArgumentException>(() => Validate(path, nameof(path.DataType), MonDataType.DoubleArray));
        }

        [Fact]
        public void PgsqlConnectorFilterJoinsTheTagPairsOfAKey()
        {
            var key = new MonPgsqlConnectorTagAddressKey(new[]
            {
                new MonPgsqlTagPair("line", "A", MonDatabaseConnectorTupleDataType.String),
                new MonPgsqlTagPair("unit", "3", MonDatabaseConnectorTupleDataType.Number)
            });

            Assert.Equal(" (line='A' AND unit=3) ", MonPgsqlConnectorUtils.CreateFilter(new[] { key }).ToString());
        }
    }
}
