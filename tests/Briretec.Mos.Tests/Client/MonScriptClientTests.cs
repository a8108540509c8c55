using System;
using System.Diagnostics;
using System.Linq;
using Briretec.Mos.Client;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.Method;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Devices.Runtime;
using Briretec.Mos.Tests.Server;
using Xunit;

namespace Briretec.Mos.Tests.Client
{
    /// <summary>
    /// Expressions and modules made by a client and run by a started server: the values come back
    /// through the API's readvalue.
    /// </summary>
    [Collection(MonServerCollection.Name)]
    public class MonScriptClientTests : MonClientServerTests
    {
        [Fact]
        public void AChangedModuleReachesTheExpressionThatLinksIt()
        {
            var client = Connect("admin");
            try
            {
                MonTestContext.Call(client.ScriptManager, nameof(MonScriptManager.CreateModule), new MonTextId("M1"));
                var module = client.ScriptManager.Modules.Single();
                MonTestContext.Set(module, nameof(MonModule.Code), "function triple(x){return 3*x}");
                var expression = CreateExpression(client, MonDataType.Double, "return triple(2);");
                MonTestContext.Call(expression, "Include", new[] { module.ID }, new[] { module.Stamp });
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                MonClientSteps.WaitForValue(client, Server, expression, v => Equals(6.0, v.ActualValue));

                MonTestContext.Set(module, nameof(MonModule.Code), "function triple(x){return 30*x}");
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                MonClientSteps.WaitForValue(client, Server, expression, v => Equals(60.0, v.ActualValue));
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// An expression's code changed by patches, as an editor sends them, is run and kept.
        /// </summary>
        [Fact]
        public void APatchedExpressionRunsItsNewCode()
        {
            var client = Connect("admin");
            try
            {
                var expression = CreateExpression(client, MonDataType.Double, "return 6;");
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                MonClientSteps.WaitForValue(client, Server, expression, v => Equals(6.0, v.ActualValue));

                MonTestContext.Call(expression, nameof(MonExpression.UpdateCode), (object)MonScriptUtils.GetPathes("return 6;", "return 7;"));
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                MonClientSteps.WaitForValue(client, Server, expression, v => Equals(7.0, v.ActualValue));
                Server.Stop();
                Server.Start();
                MonClientSteps.WaitForValue(client, Server, expression, v => Equals(7.0, v.ActualValue));
            }
            finally
            {
                client.Dispose();
            }
        }

        [Fact]
        public void AScriptReadsAPropertyOfATag()
        {
            var client = Connect("admin");
            try
            {
                MonTestContext.Call(client.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("A"));
                MonTestContext.Set(client.TagManager.Tags.Single(), nameof(MonTag.DataType), MonDataType.Double);
                var expression = CreateExpression(client, MonDataType.String, "return MosUtils.getTagProperty('A','DataType');");
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                MonClientSteps.WaitForValue(client, Server, expression, v => Equals("DOUBLE", v.ActualValue));
            }
            finally
            {
                client.Dispose();
            }
        }

        [Fact]
        public void AUserWithTheExpressionRightsImportsExpressionsFromCsv()
        {
            var admin = Connect("admin");
            try
            {
                var role = MonClientSteps.CreateRole(admin, "Scripter");
                MonTestContext.Set(role, nameof(MonRole.ScriptPermissions), MonScriptPermissions.CreateExpression | MonScriptPermissions.UpdateExpression);
                MonClientSteps.CreateUser(admin, "scripter", role);
                Assert.Equal(MonUpdateDataResult.Ok, admin.Synchronize().Result);
            }
            finally
            {
                admin.Dispose();
            }

            var scripter = Connect("scripter");
            try
            {
                MonTestContext.Call(scripter.ScriptManager, nameof(MonScriptManager.ImportCsv),
                    "Expression Group,Expression,Triggers,Modules,DataType,Code,Comment\r\n,E1,pt=tick:100,,DOUBLE,return 7;,\r\n");
                Assert.Equal(MonUpdateDataResult.Ok, scripter.Synchronize().Result);

                Assert.Equal("return 7;", Assert.Single(scripter.ScriptManager.Expressions).Code);
            }
            finally
            {
                scripter.Dispose();
            }
        }

        /// <summary>
        /// A CSV re-import onto a saved expression and a saved time series is saved. The expression
        /// has no trigger and keeps its data type, either of which would mark it changed anyway.
        /// </summary>
        [Fact]
        public void ACsvReimportOntoASavedExpressionAndSeriesIsSaved()
        {
            var client = Connect("admin");
            try
            {
                MonTestContext.Call(client.ScriptManager, nameof(MonScriptManager.CreateExpression), new MonTextId("E1"));
                MonTestContext.Set(client.ScriptManager.Expressions.Single(), nameof(MonExpression.DataType), MonDataType.Double);
                MonTestContext.Call(client.TimeSeriesManager, nameof(MonTimeSeriesManager.CreateSeries), new MonTextId("S1"));
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                MonTestContext.Call(client.ScriptManager, nameof(MonScriptManager.ImportCsv),
                    "Expression Group,Expression,Triggers,Modules,DataType,Code,Comment\r\n,E1,,,DOUBLE,return 7;,new\r\n");
                MonTestContext.Call(client.TimeSeriesManager, nameof(MonTimeSeriesManager.ImportCsv),
                    "Series Group,Series,Store,Data Source Object Type,Data Source Group,Data Source,Address,Converter,Deadband,Deadband Mode,Sampling Mode,Sampling Delta Factor,Repeat Last Sample,Repeat Last Sample Factor,Comment\r\n" +
                    ",S1,,,,,,,0.5,Absolute,None,2,False,100,new\r\n", new MonTimeSeriesCsvImportArgs());
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
            }
            finally
            {
                client.Dispose();
            }

            Server.Stop();
            Server.Start();
            var second = Connect("admin");
            try
            {
                var series = Assert.Single(second.TimeSeriesManager.TimeSeries);
                Assert.Equal(("new", 0.5), (series.Comment, series.Deadband));
                var expression = Assert.Single(second.ScriptManager.Expressions);
                Assert.Equal(("return 7;", "new"), (expression.Code, expression.Comment));
            }
            finally
            {
                second.Dispose();
            }
        }

        [Fact]
        public void AnArgumentDescriptionWithASemicolonComesBackFromCsv()
        {
            var client = Connect("admin");
            try
            {
                var expression = CreateExpression(client, MonDataType.Double, "return x;");
                MonTestContext.Call(expression, nameof(MonExpression.AddMethodInputArgument), new MonTextId("x"));
                MonTestContext.Set(expression.InputArguments.Single(), nameof(MonMethodInputArgument.Description), "flow; l/s");

                MonTestContext.Call(client.ScriptManager, nameof(MonScriptManager.ImportCsv), MonScriptManager.ExportCsv(client.ScriptManager));

                Assert.Equal("flow; l/s", Assert.Single(expression.InputArguments).Description);
            }
            finally
            {
                client.Dispose();
            }
        }

        [Fact]
        public void ADataTriggerThatWritesATagOfItsDeviceLetsTheWriteOfItsTagReturn()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            // 400001 (B) is holding register 1, 400002 (A) register 2.
            var slave = MonModbusTcpDriverTests.StartSlave(port, "0", "0", "5");
            var client = Connect("admin");
            try
            {
                var device = MonClientSteps.CreateModbusDevice(client, "PLC", port);
                var parser = new MonModbusDataAddressParser();
                var a = MonClientSteps.CreateTag(client, "A", device, parser.Parse("400002", MonPrototypeSettings.Lite));
                var b = MonClientSteps.CreateTag(client, "B", device, parser.Parse("400001", MonPrototypeSettings.Lite));
                MonTestContext.Call(client.ScriptManager, nameof(MonScriptManager.CreateExpression), new MonTextId("E1"));
                var expression = client.ScriptManager.Expressions.Single();
                MonTestContext.Set(expression, nameof(MonExpression.Code),
                    "var s = context.data.get('src').state; MosUtils.writeTagValueSync('B', 2 * s.value); return s.value;");
                MonTestContext.Call(expression, "AddDataTriggerPrivate", new MonTextId("src"), a.GetObjectWeakPath());
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                MonClientSteps.WaitForValue(client, Server, b, v => v.Status.IsGood() && Convert.ToInt64(v.ActualValue) == 10);

                var watch = Stopwatch.StartNew();
                Assert.True(MonClientSteps.WriteValue(client, Server, a, (ushort)21).Status.IsGood());
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5));
                MonClientSteps.WaitForValue(client, Server, b, v => v.Status.IsGood() && Convert.ToInt64(v.ActualValue) == 42);

                // The slave holds 42 in B's register; the master's 7 there comes back by polling.
                var master = MonDeviceRuntimeRun.StartProgram(MonModbusTcpDriverTests.Python, "-c", MonModbusServerTests.Master, port.ToString(), "42", "7");
                try
                {
                    Assert.True(master.WaitForExit(30000));
                    Assert.Equal(0, master.ExitCode);
                }
                finally
                {
                    MonDeviceRuntimeRun.Stop(master);
                }
                MonClientSteps.WaitForValue(client, Server, b, v => v.Status.IsGood() && Convert.ToInt64(v.ActualValue) == 7);
                Server.Stop();
            }
            finally
            {
                client.Dispose();
                MonDeviceRuntimeRun.Stop(slave);
            }
        }

        /// <summary>
        /// A saved data trigger given another source fires on the new tag, for a second client and
        /// after a restart too, and deleting the old tag keeps the trigger.
        /// </summary>
        [Fact]
        public void AChangedTriggerSourceFiresOnTheNewTag()
        {
            var port = MonDeviceRuntimeRun.FreeTcpPort();
            var slave = MonModbusTcpDriverTests.StartSlave(port, "0", "0");
            var client = Connect("admin");
            try
            {
                var device = MonClientSteps.CreateModbusDevice(client, "PLC", port);
                var parser = new MonModbusDataAddressParser();
                var sx = MonClientSteps.CreateTag(client, "SX", device, parser.Parse("400001", MonPrototypeSettings.Lite));
                var sz = MonClientSteps.CreateTag(client, "SZ", device, parser.Parse("400002", MonPrototypeSettings.Lite));
                MonTestContext.Call(client.ScriptManager, nameof(MonScriptManager.CreateExpression), new MonTextId("E1"));
                var expression = client.ScriptManager.Expressions.Single();
                MonTestContext.Set(expression, nameof(MonExpression.Code), "return 1000 + context.data.get('src').state.value;");
                MonTestContext.Call(expression, "AddDataTriggerPrivate", new MonTextId("src"), sx.GetObjectWeakPath());
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);

                MonTestContext.Call(expression.Triggers.Single(), "SetDataSource", sz.GetObjectWeakPath());
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                Assert.True(MonClientSteps.WriteValue(client, Server, sx, (ushort)7).Status.IsGood());
                Assert.True(MonClientSteps.WriteValue(client, Server, sz, (ushort)5).Status.IsGood());
                MonClientSteps.WaitForValue(client, Server, expression, v => Convert.ToInt64(v.ActualValue) == 1005);
                MonTestContext.Call(client.TagManager, "DeleteTags", new[] { sx.ID }, new[] { sx.Stamp });
                Assert.Equal(MonUpdateDataResult.Ok, client.Synchronize().Result);
                Assert.Single(expression.Triggers);

                Server.Stop();
                Server.Start();
                var second = Connect("admin");
                try
                {
                    var restarted = second.ScriptManager.Expressions.Single();
                    var source = Assert.IsType<MonDataTrigger>(Assert.Single(restarted.Triggers)).Source;
                    Assert.Equal("SZ", source.ID.ToString());
                    Assert.True(MonClientSteps.WriteValue(second, Server, source, (ushort)6).Status.IsGood());
                    MonClientSteps.WaitForValue(second, Server, restarted, v => Convert.ToInt64(v.ActualValue) == 1006);
                }
                finally
                {
                    second.Dispose();
                }
            }
            finally
            {
                client.Dispose();
                MonDeviceRuntimeRun.Stop(slave);
            }
        }

        private MonClient Connect(string user)
        {
            var client = MonClientSteps.CreateClient(Server, user);
            client.Connect();
            return client;
        }

        /// <summary>
        /// An expression E1 with the given code, run every 100 ms.
        /// </summary>
        private static MonExpression CreateExpression(MonClient client, MonDataType dataType, string code)
        {
            MonTestContext.Call(client.ScriptManager, nameof(MonScriptManager.CreateExpression), new MonTextId("E1"));
            var expression = client.ScriptManager.Expressions.Single();
            MonTestContext.Set(expression, nameof(MonExpression.DataType), dataType);
            MonTestContext.Set(expression, nameof(MonExpression.Code), code);
            MonTestContext.Call(expression, nameof(MonExpression.AddPeriodicTrigger), new MonTextId("tick"), 100u);
            return expression;
        }
    }
}
