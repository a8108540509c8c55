using System;
using System.Linq;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Client.Example
{
    /// <summary>
    /// Connects to a running server, loads its data, reads the value of a tag and prints what came back;
    /// a server that has no tag yet gets one from the client first.
    /// Arguments: [url] [user] [password] [certificate thumbprint]; by default the server of server.ini on
    /// this machine and the administrator of the server's default data.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var url = new Uri(args.Length > 0 ? args[0] : "https://127.0.0.1:9881");
            var connectionData = new MonConnectionData
            {
                Host = url.Host,
                Port = (ushort)url.Port,
                Username = args.Length > 1 ? args[1] : "admin",
                Password = args.Length > 2 ? args[2] : ""
            };
            var thumbprint = args.Length > 3 ? args[3] : null;

            var client = new MonClient();
            try
            {
                connectionData.FillClient(client);

                // The server serves HTTPS with a certificate it made itself: the client shows it here and
                // accepts it, or only the one whose thumbprint was given.
                client.ServerCertificateValidating += (sender, e) =>
                {
                    Console.WriteLine($"Server certificate: {e.Certificate.Subject}, thumbprint {e.Certificate.Thumbprint}");
                    e.Accept = thumbprint == null || string.Equals(e.Certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase);
                };

                client.Connect();

                Console.WriteLine($"Connected to {client.Host}:{client.Port} as {client.UserName}; server {client.GetServerUid()}");
                Console.WriteLine($"Roles: {string.Join(", ", client.SecurityManager.Roles.Select(x => x.ID))}");
                Console.WriteLine($"Users: {string.Join(", ", client.SecurityManager.Users.Select(x => x.ID))}");
                Console.WriteLine($"Devices: {string.Join(", ", client.DeviceManager.Devices.Select(x => x.ID))}");
                Console.WriteLine($"Stores: {string.Join(", ", client.StoreManager.StoreProviders.Select(x => x.ID))}");
                Console.WriteLine($"Tags: {string.Join(", ", client.TagManager.Tags.Select(x => x.ID))}");

                var tag = client.TagManager.Tags.FirstOrDefault();
                if (tag == null)
                {
                    // A change is a transaction of the client's context; Synchronize sends it with updatedata.
                    var createTag = typeof(MonTagManager).GetMethod(nameof(MonTagManager.CreateTag), new[] { typeof(MonTextId) });
                    var call = new MonMethodCallerInfo(MonMethodSignature.Generate(createTag), new object[] { new MonTextId("Example") }, createTag.Name);
                    MonMosUtils.ExecuteTransaction(client, new MonTransactionDescriptor(client.TagManager, call), null);
                    var update = client.Synchronize();
                    tag = client.TagManager.Tags.Single();
                    Console.WriteLine($"Created tag {tag.ID}: {update.Result}");
                }

                var response = MonServerProxy.ReadValue(new MonReadValueRequest(new[] { tag.GetObjectWeakPath() }), connectionData,
                    client.ClientVersion, client.SocketHandler);
                var value = response.Values.Single();
                Console.WriteLine($"Value of {tag.ID}: {value.ActualValue ?? "(none)"} ({value.ActualType?.Name}), status {value.Status}, time {value.UtcTime:o}");

                return 0;
            }
            catch (MonMajorErrorException e)
            {
                // The server's refusals (a wrong login, a client version it doesn't serve...).
                Console.WriteLine($"The server refused: {e.ErrorType}: {e.Message}");
                return 1;
            }
            finally
            {
                client.Dispose();
            }
        }
    }
}
