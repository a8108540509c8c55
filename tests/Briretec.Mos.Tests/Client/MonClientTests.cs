using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Client;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.GroupActions;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.Pgsql;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Core.CsvAction;
using Briretec.Mos.Tests.Devices.Runtime;
using Briretec.Mos.Tests.Server;
using Xunit;

namespace Briretec.Mos.Tests.Client
{
    /// <summary>
    /// The client library against a server started on a temporary folder: it connects with the
    /// administrator's login and loads the server's data, and the changes it makes on its context
    /// reach the server with updatedata.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonClientTests : MonClientServerTests
    {
        [Fact]
        public void ConnectingLoadsTheServerData()
        {
            var client = CreateClient("");
            try
            {
                client.Connect();

                Assert.True(client.IsConnected);
                Assert.NotEqual(Guid.Empty, client.GetServerUid());
                Assert.Equal("admin", Assert.Single(client.SecurityManager.Users).ID.ToString());
                Assert.Empty(client.TagManager.Tags);
            }
            finally
            {
                client.Dispose();
            }
        }

        [Fact]
        public void SelfSignedServerCertificateIsAcceptedOnlyByAHandler()
        {
            var client = new MonClient();
            MonClientSteps.ConnectionData(Server).FillClient(client);
            try
            {
                Assert.Throws<HttpRequestException>(() => client.Connect());

                var accepted = true;
                string error = null;
                client.ServerCertificateValidating += (s, e) =>
                {
                    accepted = e.Accept;
                    error = e.Error;
                    e.Accept = true;
                };
                client.Connect();

                Assert.True(client.IsConnected);
                Assert.False(accepted);
                Assert.False(string.IsNullOrEmpty(error));
            }
            finally
            {
                client.Dispose();
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var client = CreateClient("wrong");
            try
            {
                var error = Assert.Throws<MonMajorErrorException>(() => client.Connect());

                Assert.Equal(MonMajorErrorType.BadCredentials, error.ErrorType);
                Assert.False(client.IsConnected);
                Assert.Null(client.TagManager);
            }
            finally
            {
                client.Dispose();
            }
        }

        [Fact]
        public void ChangeSentWithUpdateDataIsLoadedByASecondClient()
        {
            var first = CreateClient("");
            var second = CreateClient("");
            try
            {
                first.Connect();
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("Boiler"));
                MonTestContext.Set(first.TagManager.Tags.Single(), nameof(MonTag.Comment), "boiler room");

                var response = first.Synchronize();

                Assert.Equal(MonUpdateDataResult.Ok, response.Result);
                second.Connect();
                var tag = Assert.Single(second.TagManager.Tags);
                Assert.Equal("Boiler", tag.ID.ToString());
                Assert.Equal("boiler room", tag.Comment);
                Assert.Equal(first.TagManager.Tags.Single().Stamp, tag.Stamp);
            }
            finally
            {
                first.Dispose();
                second.Dispose();
            }
        }

        /// <summary>
        /// Property updates that break the property's rules (an update rate of 5 ms, a blank user
        /// name of a REST channel) fail on the client with the validator's message and get
        /// updatedata Bad as raw descriptors; a second client sees none of them, only a good rate.
        /// </summary>
        [Fact]
        public void PropertyUpdatesThatBreakTheRulesAreRefusedAndNotSaved()
        {
            var first = CreateClient("");
            var second = CreateClient("");
            try
            {
                first.Connect();
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("Boiler"));
                var tag = first.TagManager.Tags.Single();
                var channel = MonClientSteps.CreateDevice<MonRestChannel>(first, "Channel");
                first.Synchronize();
                var rate = new MonPropertyCallerInfo(nameof(MonTag.UpdateRate), 5u, nameof(MonTag.UpdateRate));
                var user = new MonPropertyCallerInfo(nameof(MonRestChannel.Username), "", nameof(MonRestChannel.Username));
                var rateMessage = "The value must be greater than or equal to 10, or equal to 0.";

                Assert.StartsWith(rateMessage, Assert.Throws<MonValidationException>(() => MonTestContext.Set(tag, rate.PropertyName, 5u)).Message);
                Assert.Equal("Username can't be blank.", Assert.Throws<MonValidationException>(() => MonTestContext.Set(channel, user.PropertyName, "")).Message);
                var response = MonClientSteps.CreateProxy(first, Server).UpdateData(new MonUpdateDataRequest(new[]
                    { new MonTransactionDescriptor(tag, rate), new MonTransactionDescriptor(channel, user) }), null);
                Assert.Equal(MonUpdateDataResult.Bad, response.Result);
                Assert.Equal(new[] { 0, 1 }, response.BadIndices);
                Assert.Contains(rateMessage, response.Messages[0]);
                Assert.Contains("Username can't be blank.", response.Messages[1]);
                MonTestContext.Set(tag, nameof(MonTag.UpdateRate), 2000u);
                Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);

                second.Connect();
                Assert.Equal(2000u, Assert.Single(second.TagManager.Tags).UpdateRate);
                Assert.Equal(MonRestChannel.DEFAULT_USERNAME, Assert.IsType<MonRestChannel>(Assert.Single(second.DeviceManager.Devices)).Username);
            }
            finally
            {
                first.Dispose();
                second.Dispose();
            }
        }

        [Fact]
        public void SynchronizeBringsInTheChangesOfAnotherClient()
        {
            var first = CreateClient("");
            var second = CreateClient("");
            try
            {
                first.Connect();
                second.Connect();
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("Boiler"));
                first.Synchronize();

                second.Synchronize();

                Assert.Equal("Boiler", Assert.Single(second.TagManager.Tags).ID.ToString());
                Assert.Equal(0, second.ChangeTracker.UndoStackCount);
            }
            finally
            {
                first.Dispose();
                second.Dispose();
            }
        }

        [Fact]
        public void ChangedOpcUaTcpPortTakesEffectWithoutRestart()
        {
            var client = CreateClient("");
            try
            {
                client.Connect();
                var port = (ushort)MonDeviceRuntimeRun.FreeTcpPort();
                MonTestContext.Set(client.OpcUaManager, nameof(MonOpcUaManager.TcpPort), port);

                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                var status = MonServerProxy.GetStatus(MonClientSteps.ConnectionData(Server), client.ClientVersion, client.SocketHandler);
                Assert.EndsWith(":" + port, status.UaTcpUrl);
                Assert.True(status.UaTcpIsRunning);
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// A tag group action over the subgroups and an expression group action on the expressions
        /// of the script manager alone reach the server: a second client loads what they changed,
        /// and the runtime runs the expression by its added trigger with its added module. A time
        /// series group action moves a series with an address to another store and, as asked,
        /// leaves its address unassigned.
        /// </summary>
        [Fact]
        public void GroupActionsAreSavedAndRun()
        {
            var first = CreateClient("");
            try
            {
                first.Connect();
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateGroup), new MonTextId("Hall"));
                MonTestContext.Call(first.TagManager.Groups.Single(), nameof(MonTagGroup.CreateTag), new MonTextId("Boiler"));
                MonTestContext.Call(first.ScriptManager, nameof(MonScriptManager.CreateModule), new MonTextId("Lib"));
                MonTestContext.Set(first.ScriptManager.Modules.Single(), nameof(MonModule.Code), "function twice(x) { return x * 2; }");
                MonTestContext.Call(first.ScriptManager, nameof(MonScriptManager.CreateExpression), new MonTextId("Answer"));
                MonTestContext.Set(first.ScriptManager.Expressions.Single(), nameof(MonExpression.DataType), MonDataType.Double);
                MonTestContext.Set(first.ScriptManager.Expressions.Single(), nameof(MonExpression.Code), "return twice(21);");
                foreach (var id in new[] { "P1", "P2" })
                    MonTestContext.Call(first.StoreManager, nameof(MonStoreManager.CreateStoreProvider), new MonTextId(id), MonReflectionUtils.GetShortQualifiedName(typeof(MonPgsqlStoreProvider)));
                MonTestContext.Call(first.TimeSeriesManager, nameof(MonTimeSeriesManager.CreateSeries), new MonTextId("S1"));
                MonTestContext.Set(first.TimeSeriesManager.TimeSeries.Single(), nameof(MonTimeSeries.StoreProvider), first.StoreManager.StoreProviders.First());
                Assert.NotNull(first.TimeSeriesManager.TimeSeries.Single().StoreAddress);
                // Saved first, so the group actions change objects the server already has.
                first.Synchronize();

                var tagAction = new MonTagGroupActionSettings { ModifyUpdateRate = true, UpdateRate = 3000, ApplyToSubgroups = true };
                MonTestContext.Call(first.TagManager, "PerformActionPrivate", tagAction,
                    first.TagManager.GetHierarchyConcurrencyChecks<MonTextId, IMonTagGroup, MonTextId, MonTag>(true));
                var expressionAction = new MonExpressionGroupActionSettings
                {
                    ModifyTriggers = true,
                    Triggers = new IMonGroupActionExpressionTrigger[] { new MonGroupActionPeriodicTrigger { ID = new MonTextId("Tick"), Interval = 100 } },
                    ModifyModules = true,
                    ModuleIds = new[] { new MonTextId("Lib") }
                };
                MonTestContext.Call(first.ScriptManager, "PerformActionPrivate", expressionAction,
                    first.ScriptManager.GetHierarchyConcurrencyChecks<MonTextId, IMonExpressionGroup, MonTextId, MonExpression>(false));
                var seriesAction = new MonTimeSeriesGroupActionSettings
                    { ModifyStoreProvider = true, StoreProviderPath = first.StoreManager.StoreProviders.Last().GetObjectPath(), LeaveAddressEmpty = true };
                MonTestContext.Call(first.TimeSeriesManager, "PerformActionPrivate", seriesAction,
                    first.TimeSeriesManager.GetHierarchyConcurrencyChecks<MonTextId, IMonTimeSeriesGroup, MonTextId, MonTimeSeries>(false));

                Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);
            }
            finally
            {
                first.Dispose();
            }

            var second = CreateClient("");
            try
            {
                second.Connect();
                Assert.Equal(3000u, second.TagManager.Groups.Single().Tags.Single().UpdateRate);
                var expression = second.ScriptManager.Expressions.Single();
                Assert.Equal("Tick", Assert.Single(expression.Triggers).ID.ToString());
                Assert.Equal("Lib", Assert.Single(expression.Modules).Module.ID.ToString());
                var series = second.TimeSeriesManager.TimeSeries.Single();
                Assert.Equal("P2", series.StoreProvider.ID.ToString());
                Assert.Null(series.StoreAddress);

                MonClientSteps.WaitForValue(second, Server, expression, v => Equals(42.0, v.ActualValue));
            }
            finally
            {
                second.Dispose();
            }
        }

        /// <summary>
        /// An import of series from tags without "override" leaves a series of the same ID with its
        /// own data source; with it, the series takes the tag of its ID.
        /// </summary>
        [Fact]
        public void ImportFromTagsOverridesExistingSeriesOnlyWhenAsked()
        {
            var first = CreateClient("");
            var second = CreateClient("");
            try
            {
                first.Connect();
                foreach (var id in new[] { "Boiler", "Pump" })
                    MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateTag), new MonTextId(id));
                MonTestContext.Call(first.TimeSeriesManager, nameof(MonTimeSeriesManager.CreateSeries), new MonTextId("Boiler"));
                MonTestContext.Set(first.TimeSeriesManager.TimeSeries.Single(), nameof(MonTimeSeries.DataSource), first.TagManager.Tags.Last());
                second.Connect();

                foreach (var overrideExisting in new[] { false, true })
                {
                    var settings = new MonTimeSeriesImportSettings { OverrideExistSeries = overrideExisting, DataSourceGroupPath = first.TagManager.GetObjectPath() };
                    MonTestContext.Call(first.TimeSeriesManager, "ImportFromTagsPrivate", settings,
                        first.TagManager.GetHierarchyConcurrencyChecks<MonTextId, IMonTagGroup, MonTextId, MonTag>(false));
                    Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);
                    second.Synchronize();

                    var series = second.TimeSeriesManager.TimeSeries;
                    Assert.Equal(overrideExisting ? "Boiler" : "Pump", ((MonTag)series.Single(x => x.ID.Text == "Boiler").DataSource).ID.Text);
                    Assert.Equal("Pump", ((MonTag)series.Single(x => x.ID.Text == "Pump").DataSource).ID.Text);
                }
            }
            finally
            {
                first.Dispose();
                second.Dispose();
            }
        }

        [Fact]
        public void SubDeviceCreatedByAClientIsLoadedByASecondClientAndAfterARestart()
        {
            var first = CreateClient("");
            try
            {
                first.Connect();
                var rtu = MonClientSteps.CreateDevice<MonIEC104PrimaryDevice>(first, "RTU");
                var station = MonClientSteps.CreateSubDevice<MonIEC104SubDevice>(rtu, "Station2");
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("Breaker"));
                MonTestContext.Set(first.TagManager.Tags.Single(), nameof(MonTag.Device), station);

                Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);
            }
            finally
            {
                first.Dispose();
            }

            foreach (var restart in new[] { false, true })
            {
                if (restart)
                {
                    Server.Stop();
                    Server.Start();
                }
                var second = CreateClient("");
                try
                {
                    second.Connect();
                    var subDevice = Assert.IsType<MonIEC104SubDevice>(Assert.Single(Assert.Single(second.DeviceManager.Devices).SubDevices));
                    Assert.Equal("Station2", subDevice.ID.ToString());
                    Assert.Same(subDevice, Assert.Single(second.TagManager.Tags).Device);
                }
                finally
                {
                    second.Dispose();
                }
            }
        }

        [Fact]
        public void ATagOfAModbusDeviceIsReadAndWrittenAndKeptWithItsChangelog()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            // 400001 is holding register 1.
            var slave = MonModbusTcpDriverTests.StartSlave(port, "7", "11");
            var first = CreateClient("");
            var second = CreateClient("");
            try
            {
                first.Connect();
                var before = MonClientSteps.CreateProxy(first, Server).GetData().LastRecordId;
                var device = MonClientSteps.CreateModbusDevice(first, "PLC", port);
                var tag = MonClientSteps.CreateTag(first, "Level", device, new MonModbusDataAddressParser().Parse("400001", MonPrototypeSettings.Lite));

                Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);
                Assert.Equal(11L, Convert.ToInt64(MonClientSteps.WaitForValue(first, Server, tag, v => v.Status.IsGood()).ActualValue));
                Assert.True(MonClientSteps.WriteValue(first, Server, tag, (ushort)33).Status.IsGood());
                MonClientSteps.WaitForValue(first, Server, tag, v => v.Status.IsGood() && Convert.ToInt64(v.ActualValue) == 33);

                Server.Stop();
                Assert.DoesNotContain("Failed to save changelog", Server.ServerOutput);
                Server.Start();
                second.Connect();
                var address = Assert.IsType<MonHoldingRegister>(Assert.Single(second.TagManager.Tags).DataAddress);
                Assert.Equal("400001@WORD", address.GetKnownPrototype(MonPrototypeSettings.Lite).ToString());
                var changes = MonClientSteps.CreateProxy(second, Server).GetChangeLog(
                    new MonGetChangeLogActionRequest(before, second.GetUid(), MonChangeLogRequestMode.Full, null)).ChangeLog;
                Assert.Contains(changes, x => x.CallerInfo is MonMethodCallerInfo m && m.MethodAlias == "SetDataAddressPrivate" && m.Parameters.Single() is IMonDataAddressPrototype);
            }
            finally
            {
                first.Dispose();
                second.Dispose();
                MonDeviceRuntimeRun.Stop(slave);
            }
        }

        [Fact]
        public void ADisabledDeviceKeepsItsTagsLastValueAndReadsAgainWhenEnabled()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var slave = MonModbusTcpDriverTests.StartSlave(port, "7", "11");
            var client = CreateClient("");
            try
            {
                client.Connect();
                var device = MonClientSteps.CreateModbusDevice(client, "PLC", port);
                var tag = MonClientSteps.CreateTag(client, "Level", device, new MonModbusDataAddressParser().Parse("400001", MonPrototypeSettings.Lite));
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                MonClientSteps.WaitForValue(client, Server, tag, v => v.Status.IsGood());

                MonTestContext.Set(device, nameof(MonModbusTcpDevice.Enabled), false);
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                var disabled = MonClientSteps.WaitForValue(client, Server, tag, v => !v.Status.IsGood());
                Assert.Equal((MonValueStatus.UncertainLastUsableValue, 11L), (disabled.Status.Meaning, Convert.ToInt64(disabled.ActualValue)));

                MonTestContext.Set(device, nameof(MonModbusTcpDevice.Enabled), true);
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                MonClientSteps.WaitForValue(client, Server, tag, v => v.Status.IsGood() && Convert.ToInt64(v.ActualValue) == 11);
            }
            finally
            {
                client.Dispose();
                MonDeviceRuntimeRun.Stop(slave);
            }
        }

        /// <summary>
        /// Removing saved objects and replacing a saved tag's data address in one synchronize: the
        /// save before the commit drops the removed objects and the replaced address, and skips an
        /// object made and removed since the last save. In the same synchronize a tag CSV
        /// re-import gives an existing tag a new address and a tag without a device a new comment,
        /// and the group action ModifyConverter (not on subgroups) replaces the saved converter.
        /// </summary>
        [Fact]
        public void DeletingSavedObjectsAndReplacingAnAddressIsSaved()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            // Holding register n (400000 + n) holds 100 + n.
            var slave = MonModbusTcpDriverTests.StartSlave(port, Enumerable.Range(100, 12).Select(x => x.ToString()).ToArray());
            var first = CreateClient("");
            try
            {
                first.Connect();
                var parser = new MonModbusDataAddressParser();
                var device = MonClientSteps.CreateModbusDevice(first, "PLC", port);
                var level = MonClientSteps.CreateTag(first, "Level", device, parser.Parse("400010", MonPrototypeSettings.Lite));
                var pump = MonClientSteps.CreateTag(first, "Pump", device, parser.Parse("400001", MonPrototypeSettings.Lite));
                MonClientSteps.CreateTag(first, "Flow", device, parser.Parse("400003", MonPrototypeSettings.Lite));
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateGroup), new MonTextId("Hall"));
                MonTestContext.Call(first.TagManager.Groups.Single(), nameof(MonTagGroup.CreateTag), new MonTextId("Note"));
                MonTestContext.Call(level, "SetValueConverterPrivate", MonValueConverterParser.Parse("DIV 5", MonPrototypeSettings.Deep));
                MonTestContext.Call(first.ScriptManager, nameof(MonScriptManager.CreateModule), new MonTextId("Lib"));
                first.Synchronize();

                MonTestContext.Call(first.TagManager, "DeleteTags", new[] { pump.ID }, new[] { pump.Stamp });
                var module = first.ScriptManager.Modules.Single();
                MonTestContext.Call(first.ScriptManager, "DeleteModules", new[] { module.ID }, new[] { module.Stamp });
                MonTestContext.Call(level, "SetDataAddressPrivate", parser.Parse("400011", MonPrototypeSettings.Lite));
                // A tag made and deleted again before the synchronize is never saved.
                var spare = MonClientSteps.CreateTag(first, "Spare", device, parser.Parse("400002", MonPrototypeSettings.Lite));
                MonTestContext.Call(first.TagManager, "DeleteTags", new[] { spare.ID }, new[] { spare.Stamp });
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.ImportCsv), MonTagCsvActionTests.Header +
                    "\"\",\"Flow\",\"\",\"PLC\",\"400004\",\"\",\"500\",\"Read\",\"\",\"\",\"StatusValue\",\"None\",\"\",\"False\"\r\n" +
                    MonTagCsvActionTests.Row("Hall", "Note", "", "", "500", "", "kept"), new MonTagsCsvImportArgs());
                var action = new MonTagGroupActionSettings { ModifyConverter = true, ConverterPrototype = MonValueConverterParser.Parse("DIV 2", MonPrototypeSettings.Deep) };
                MonTestContext.Call(first.TagManager, "PerformActionPrivate", action,
                    first.TagManager.GetHierarchyConcurrencyChecks<MonTextId, IMonTagGroup, MonTextId, MonTag>(false));

                Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);
            }
            finally
            {
                first.Dispose();
            }

            try
            {
                foreach (var restart in new[] { false, true })
                {
                    if (restart)
                    {
                        Server.Stop();
                        Server.Start();
                    }
                    var second = CreateClient("");
                    try
                    {
                        second.Connect();
                        var tags = second.TagManager.Tags.OrderBy(x => x.ID.ToString()).ToArray();
                        Assert.Equal(new[] { "Flow", "Level" }, tags.Select(x => x.ID.ToString()));
                        Assert.Equal(new[] { "400004@WORD", "400011@WORD" }, tags.Select(x => Assert.IsType<MonHoldingRegister>(x.DataAddress).GetKnownPrototype(MonPrototypeSettings.Lite).ToString()));
                        Assert.Equal("kept", second.TagManager.Groups.Single().Tags.Single().Comment);
                        Assert.All(tags, x => Assert.Equal("DIV 2", x.ValueConverter.DisplayText));
                        Assert.Empty(second.ScriptManager.Modules);
                        MonClientSteps.WaitForValue(second, Server, tags[1], v => v.Status.IsGood() && Convert.ToDouble(v.ActualValue) == 55.5);
                    }
                    finally
                    {
                        second.Dispose();
                    }
                }
            }
            finally
            {
                MonDeviceRuntimeRun.Stop(slave);
            }
        }

        /// <summary>
        /// A saved tag, device and expression renamed by a client take further changes under their
        /// new names from that client and a second one, free their old names, and read and write
        /// under the new names, also after a restart; a sibling's name is refused and not saved.
        /// </summary>
        [Fact]
        public void RenamedTagDeviceAndExpressionAreKeptUnderTheirNewNames()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var slave = MonModbusTcpDriverTests.StartSlave(port, "7");
            var first = CreateClient("");
            var second = CreateClient("");
            try
            {
                first.Connect();
                var device = MonClientSteps.CreateModbusDevice(first, "RnDev", port);
                var tag = MonClientSteps.CreateTag(first, "RnT", device, new MonModbusDataAddressParser().Parse("400001", MonPrototypeSettings.Lite));
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("RnKeep"));
                MonTestContext.Call(first.ScriptManager, nameof(MonScriptManager.CreateExpression), new MonTextId("RnX"));
                var expression = first.ScriptManager.Expressions.Single();
                MonTestContext.Set(expression, nameof(MonExpression.Code), "return context.data.get('a').state.value + 1000;");
                MonTestContext.Call(expression, "AddDataTriggerPrivate", new MonTextId("a"), tag.GetObjectWeakPath());
                first.Synchronize();

                MonTestContext.Set(tag, nameof(MonTag.ID), new MonTextId("RnT2"));
                MonTestContext.Set(device, nameof(MonModbusTcpDevice.ID), new MonTextId("RnDev2"));
                MonTestContext.Set(expression, nameof(MonExpression.ID), new MonTextId("RnX2"));
                Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);
                MonTestContext.Set(tag, nameof(MonTag.Comment), "renamed");
                MonTestContext.Call(first.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("RnT"));
                Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);
                second.Connect();
                MonTestContext.Set(second.DeviceManager.Devices.Single(), nameof(MonModbusTcpDevice.WritesPerOneLoop), 5);
                MonTestContext.Set(second.ScriptManager.Expressions.Single(), nameof(MonExpression.Comment), "renamed");
                Assert.Equal(MonUpdateDataResult.Ok, second.Synchronize().Result);
                Assert.True(MonClientSteps.WriteValue(first, Server, tag, (ushort)33).Status.IsGood());
                MonClientSteps.WaitForValue(first, Server, expression, v => Convert.ToInt64(v.ActualValue) == 1033);

                var keep = first.TagManager.Tags.Single(x => x.ID.ToString() == "RnKeep");
                var undo = first.ChangeTracker.UndoStackCount;
                Assert.Throws<DuplicateIdException>(() => MonTestContext.Set(keep, nameof(MonTag.ID), new MonTextId("RnT2")));
                Assert.Equal(("RnKeep", undo), (keep.ID.ToString(), first.ChangeTracker.UndoStackCount));
                Assert.Equal(MonUpdateDataResult.Ok, first.Synchronize().Result);
            }
            finally
            {
                first.Dispose();
                second.Dispose();
            }

            try
            {
                Server.Stop();
                Server.Start();
                var third = CreateClient("");
                try
                {
                    third.Connect();
                    Assert.Equal(new[] { "RnKeep", "RnT", "RnT2" }, third.TagManager.Tags.Select(x => x.ID.ToString()).OrderBy(x => x, StringComparer.Ordinal));
                    Assert.Equal("renamed", third.TagManager.Tags.Single(x => x.ID.ToString() == "RnT2").Comment);
                    Assert.Equal(("RnDev2", 5), (third.DeviceManager.Devices.Single().ID.ToString(), ((MonModbusTcpDevice)third.DeviceManager.Devices.Single()).WritesPerOneLoop));
                    var expression = third.ScriptManager.Expressions.Single();
                    Assert.Equal(("RnX2", "renamed"), (expression.ID.ToString(), expression.Comment));
                    MonClientSteps.WaitForValue(third, Server, expression, v => Convert.ToInt64(v.ActualValue) == 1033);
                }
                finally
                {
                    third.Dispose();
                }
            }
            finally
            {
                MonDeviceRuntimeRun.Stop(slave);
            }
        }

        /// <summary>
        /// Deleting objects that others refer to, both objects made in the session (A) and objects
        /// read at start (B, deleted after a restart): a deleted device leaves its tags without
        /// one, a deleted tag removes the data trigger that watches it and leaves the time series
        /// that records it without a data source, a deleted module removes its link (the
        /// expression then reports its error), and a deleted role its permission entry and user
        /// role. After each, the server starts again and a second client loads.
        /// </summary>
        [Fact]
        public void DeletingReferredObjectsLeavesNoDeadReference()
        {
            var client = CreateClient("");
            try
            {
                client.Connect();
                foreach (var set in new[] { "A", "B" })
                {
                    var device = MonClientSteps.CreateDevice<MonModbusTcpDevice>(client, "D" + set);
                    foreach (var id in new[] { "T", "U" })
                    {
                        MonTestContext.Call(client.TagManager, nameof(MonTagManager.CreateTag), new MonTextId(id + set));
                        MonTestContext.Set(client.TagManager.Tags.Last(), nameof(MonTag.Device), device);
                    }
                    MonTestContext.Call(client.ScriptManager, nameof(MonScriptManager.CreateModule), new MonTextId("L" + set));
                    var module = client.ScriptManager.Modules.Last();
                    MonTestContext.Set(module, nameof(MonModule.Code), "function k(x){return x+100}");
                    MonTestContext.Call(client.ScriptManager, nameof(MonScriptManager.CreateExpression), new MonTextId("E" + set));
                    var expression = client.ScriptManager.Expressions.Last();
                    MonTestContext.Set(expression, nameof(MonExpression.Code), "return k(1);");
                    MonTestContext.Call(expression, nameof(MonExpression.AddPeriodicTrigger), new MonTextId("tick"), 100u);
                    MonTestContext.Call(expression, "AddDataTriggerPrivate", new MonTextId("c"), client.TagManager.Tags.First(x => x.ID.Text == "T" + set).GetObjectWeakPath());
                    MonTestContext.Call(expression, "Include", new[] { module.ID }, new[] { module.Stamp });
                    var role = MonClientSteps.CreateRole(client, "R" + set);
                    MonClientSteps.CreateUser(client, "u" + set, role);
                    MonTestContext.Call(client.TagManager.Tags.Last(), nameof(MonTag.CreatePermission), role);
                    MonTestContext.Set(client.TagManager.Tags.Last().LocalPermissions.Single(), nameof(MonLocalClientAccessInfo.Permissions), MonClientAccessPermissions.ReadValue);
                    MonTestContext.Call(client.TimeSeriesManager, nameof(MonTimeSeriesManager.CreateSeries), new MonTextId("S" + set));
                    MonTestContext.Set(client.TimeSeriesManager.TimeSeries.Last(), nameof(MonTimeSeries.DataSource), client.TagManager.Tags.First(x => x.ID.Text == "T" + set));
                }
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                MonClientSteps.WaitForValue(client, Server, client.ScriptManager.Expressions.First(), v => Equals(101.0, Convert.ToDouble(v.ActualValue)));

                foreach (var set in new[] { "A", "B" })
                {
                    var device = client.DeviceManager.Devices.Single(x => x.ID.ToString() == "D" + set);
                    MonTestContext.Call(client.DeviceManager, "DeleteDevices", new[] { device.ID }, new[] { device.Stamp });
                    var tag = client.TagManager.Tags.Single(x => x.ID.Text == "T" + set);
                    MonTestContext.Call(client.TagManager, "DeleteTags", new[] { tag.ID }, new[] { tag.Stamp });
                    var module = client.ScriptManager.Modules.Single(x => x.ID.Text == "L" + set);
                    MonTestContext.Call(client.ScriptManager, "DeleteModules", new[] { module.ID }, new[] { module.Stamp });
                    var role = client.SecurityManager.Roles.Single(x => x.ID.Text == "R" + set);
                    MonTestContext.Call(client.SecurityManager, "DeleteRoles", new[] { role.ID }, new[] { role.Stamp });
                    Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                    if (set == "A")
                        MonClientSteps.WaitForValue(client, Server, client.ScriptManager.Expressions.First(), v => !v.Status.IsGood());

                    client.Dispose();
                    Server.Stop();
                    Server.Start();
                    client = CreateClient("");
                    client.Connect();
                    var left = client.TagManager.Tags.Single(x => x.ID.Text == "U" + set);
                    Assert.Null(left.Device);
                    Assert.Empty(left.LocalPermissions);
                    Assert.DoesNotContain(client.TagManager.Tags, x => x.ID.Text == "T" + set);
                    var expression = client.ScriptManager.Expressions.Single(x => x.ID.Text == "E" + set);
                    Assert.Equal(("tick", 0), (Assert.Single(expression.Triggers).ID.ToString(), expression.Modules.Length));
                    Assert.Empty(client.SecurityManager.Users.Single(x => x.ID.Text == "u" + set).Roles);
                    Assert.Null(client.TimeSeriesManager.TimeSeries.Single(x => x.ID.Text == "S" + set).DataSource);
                }
            }
            finally
            {
                client.Dispose();
            }
        }

        [Fact]
        public void ATagGivenSetDataAddressOfOutputCoilsReadsAndWritesTheSlavesCoil()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var slave = MonModbusTcpDriverTests.StartSlave(port);
            var client = CreateClient("");
            try
            {
                client.Connect();
                var device = MonClientSteps.CreateModbusDevice(client, "PLC", port);
                MonTestContext.Call(client.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("Valve"));
                var tag = client.TagManager.Tags.Single();
                MonTestContext.Set(tag, nameof(MonTag.Device), device);
                // The transaction that SetDataAddress<MonOutputCoils>() records.
                MonTestContext.Call(tag, "SetDataAddressPrivate", MonReflectionUtils.GetShortQualifiedName(typeof(MonOutputCoils)));

                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                Assert.False(Convert.ToBoolean(MonClientSteps.WaitForValue(client, Server, tag, v => v.Status.IsGood()).ActualValue));
                Assert.True(MonClientSteps.WriteValue(client, Server, tag, true).Status.IsGood());
                MonClientSteps.WaitForValue(client, Server, tag, v => v.Status.IsGood() && Convert.ToBoolean(v.ActualValue));
            }
            finally
            {
                client.Dispose();
                MonDeviceRuntimeRun.Stop(slave);
            }
        }

        [Fact]
        public void SlowUpdateDataComesBackThroughCheckTaskResult()
        {
            // Importing many tags takes the server longer than its first wait (30 x 20 ms), so it
            // answers 202 and the client polls checktaskresult at the Location given.
            var client = CreateClient("");
            try
            {
                client.Connect();
                var rows = Enumerable.Range(0, 5000).Select(i => MonTagCsvActionTests.Row("", "T" + i, "", "", "1000", "", ""));
                MonTestContext.Call(client.TagManager, nameof(MonTagManager.ImportCsv), MonTagCsvActionTests.Header + string.Concat(rows), new MonTagsCsvImportArgs());

                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
            }
            finally
            {
                client.Dispose();
            }

            var unknown = Guid.NewGuid();
            Assert.Equal(HttpStatusCode.BadRequest, Server.Post("checktaskresult?taskUid=" + unknown, "admin", "", out var content));
            Assert.Equal($"Failed to find task (Uid = {unknown})", content);
        }

        [Fact]
        public void TagCreatedInAClientThatGeneratesAlphanumericIdsHasOne()
        {
            var client = new MonAlphanumericClient();
            MonClientSteps.ConnectionData(Server).FillClient(client);
            client.ServerCertificateValidating += (s, e) => e.Accept = true;
            try
            {
                client.Connect();
                MonTestContext.Call(client.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("Pump10"));

                Assert.Equal(MonAlphanumericExpression.GenerateFromString("Pump10"), client.TagManager.Tags.Single().AlphanumericId);
            }
            finally
            {
                client.Dispose();
            }
        }

        private MonClient CreateClient(string password)
        {
            return MonClientSteps.CreateClient(Server, "admin", password);
        }

        private sealed class MonAlphanumericClient : MonClient
        {
            public override bool ShouldGenerateAlphanumericId => true;
        }
    }
}
