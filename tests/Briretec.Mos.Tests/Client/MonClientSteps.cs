using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Briretec.Mos.Client;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Tests.Core;
using Briretec.Mos.Tests.Server;

namespace Briretec.Mos.Tests.Client
{
    /// <summary>
    /// What a caller of the client library does against a server started on a MonServerFolder:
    /// connect as the administrator, record changes as transactions of the client's context, and
    /// read and write values through the API.
    /// </summary>
    internal static class MonClientSteps
    {
        public static MonConnectionData ConnectionData(MonServerFolder server, string user = "admin", string password = "")
        {
            return new MonConnectionData { Host = "127.0.0.1", Port = (ushort)server.Port, Username = user, Password = password };
        }

        /// <summary>
        /// The login the client connects with.
        /// </summary>
        public static MonConnectionData ConnectionData(MonClient client)
        {
            return new MonConnectionData { Host = client.Host, Port = client.Port, Username = client.UserName, Password = client.Password };
        }

        public static MonClient CreateClient(MonServerFolder server, string user = "admin", string password = "")
        {
            var client = new MonClient();
            ConnectionData(server, user, password).FillClient(client);
            // The test server's certificate is self-signed: the client accepts it.
            client.ServerCertificateValidating += (s, e) => e.Accept = true;
            return client;
        }

        public static MonServerProxy CreateProxy(MonClient client, MonServerFolder server)
        {
            return new MonServerProxy(ConnectionData(server), client.ClientVersion, client.SocketHandler);
        }

        public static T CreateDevice<T>(MonClient client, string id) where T : IMonPrimaryDevice
        {
            MonTestContext.Call(client.DeviceManager, "CreateDevice", new MonTextId(id), MonReflectionUtils.GetShortQualifiedName(typeof(T)));
            return (T)client.DeviceManager.Devices.Single(x => x.ID.ToString() == id);
        }

        /// <summary>
        /// A sub device made by the device's CreateSubDevice, a caller-access method of its base class.
        /// </summary>
        public static T CreateSubDevice<T>(IMonPrimaryDevice device, string id)
        {
            MonTestContext.Call(device, "CreateSubDevice", new MonTextId(id), MonReflectionUtils.GetShortQualifiedName(typeof(T)));
            return (T)(object)device.SubDevices.Single(x => x.ID.ToString() == id);
        }

        /// <summary>
        /// A Modbus TCP device that polls the slave on 127.0.0.1:port (as MonModbusTcpDriverTests.StartSlave
        /// starts it), its registers with the high byte first.
        /// </summary>
        public static MonModbusTcpDevice CreateModbusDevice(MonClient client, string id, int port)
        {
            var device = CreateDevice<MonModbusTcpDevice>(client, id);
            MonTestContext.Set(device, nameof(MonModbusTcpDevice.Port), port);
            MonTestContext.Set(device, nameof(MonModbusTcpDevice.UseBigEndianByteOrder), true);
            return device;
        }

        /// <summary>
        /// A role that may connect; the caller gives it its other rights.
        /// </summary>
        public static MonRole CreateRole(MonClient client, string id)
        {
            MonTestContext.Call(client.SecurityManager, nameof(MonSecurityManager.CreateRole), new MonTextId(id));
            var role = client.SecurityManager.Roles.Single(x => x.ID.Text == id);
            MonTestContext.Set(role, nameof(MonRole.GeneralPermissions), MonGeneralPermissions.ConnectOrSync);
            return role;
        }

        /// <summary>
        /// A user with the empty password and the given role.
        /// </summary>
        public static MonUser CreateUser(MonClient client, string id, MonRole role)
        {
            MonTestContext.Call(client.SecurityManager, nameof(MonSecurityManager.CreateUser), new MonTextId(id));
            var user = client.SecurityManager.Users.Single(x => x.ID.Text == id);
            MonTestContext.Call(user, "GrantRoles", new[] { role.ID }, new[] { role.Stamp });
            return user;
        }

        /// <summary>
        /// A store of the type with a time series S1 on it, whose data source is an expression
        /// that gives 42.5 every 200 ms.
        /// </summary>
        public static T CreateStoreWithSeries<T>(MonClient client, string id) where T : IMonStoreProvider
        {
            MonTestContext.Call(client.StoreManager, nameof(MonStoreManager.CreateStoreProvider), new MonTextId(id), MonReflectionUtils.GetShortQualifiedName(typeof(T)));
            var store = (T)client.StoreManager.StoreProviders.Single(x => x.ID.ToString() == id);
            MonTestContext.Call(client.ScriptManager, nameof(MonScriptManager.CreateExpression), new MonTextId("E1"));
            var expression = client.ScriptManager.Expressions.Single();
            MonTestContext.Set(expression, nameof(MonExpression.Code), "return 42.5;");
            MonTestContext.Call(expression, nameof(MonExpression.AddPeriodicTrigger), new MonTextId("Tick"), 200u);
            MonTestContext.Call(client.TimeSeriesManager, nameof(MonTimeSeriesManager.CreateSeries), new MonTextId("S1"));
            var series = client.TimeSeriesManager.TimeSeries.Single();
            MonTestContext.Set(series, nameof(MonTimeSeries.DataSource), expression);
            MonTestContext.Set(series, nameof(MonTimeSeries.StoreProvider), store);
            return store;
        }

        /// <summary>
        /// A tag of the device with the address of the given prototype.
        /// </summary>
        public static MonTag CreateTag(MonClient client, string id, IMonDeviceBase device, IMonDataAddressPrototype address)
        {
            MonTestContext.Call(client.TagManager, nameof(MonTagManager.CreateTag), new MonTextId(id));
            var tag = client.TagManager.Tags.Single(x => x.ID.ToString() == id);
            MonTestContext.Set(tag, nameof(MonTag.Device), device);
            MonTestContext.Call(tag, "SetDataAddressPrivate", address);
            return tag;
        }

        /// <summary>
        /// The first value that readvalue gives for the object (a tag, an expression) and that meets
        /// the condition.
        /// </summary>
        public static MonReadValueResult WaitForValue(MonClient client, MonServerFolder server, IMonTrackingObject target, Func<MonReadValueResult, bool> condition)
        {
            var watch = Stopwatch.StartNew();
            MonReadValueResult value;
            do
            {
                value = MonServerProxy.ReadValue(new MonReadValueRequest(new[] { target.GetObjectWeakPath() }), ConnectionData(server),
                    client.ClientVersion, client.SocketHandler).Values.Single();
                if (condition(value))
                    return value;
                Thread.Sleep(100);
            } while (watch.Elapsed < TimeSpan.FromSeconds(20));

            throw new TimeoutException($"Not in time: {value.Status?.Meaning} {value.ActualValue}");
        }

        public static MonWriteValueResult WriteValue(MonClient client, MonServerFolder server, MonTag tag, object value)
        {
            return MonServerProxy.WriteValue(new MonWriteValueRequest(tag.GetObjectWeakPath(), value), ConnectionData(client),
                client.ClientVersion, client.SocketHandler).Results.Single();
        }
    }
}
