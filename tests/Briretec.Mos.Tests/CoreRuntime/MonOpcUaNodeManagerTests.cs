using System;
using System.Linq;
using System.Threading;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Opc.Ua;
using Opc.Ua.Client;
using Xunit;

namespace Briretec.Mos.Tests.CoreRuntime
{
    public class MonOpcUaNodeManagerTests
    {
        private static Session Connect()
        {
            var endpoint = new ConfiguredEndpoint(null, new EndpointDescription
            {
                EndpointUrl = string.Format(MonOpcUaManager.ENDPOINT_URL_FORMAT, System.Net.Dns.GetHostName(), MonOpcUaManager.DEFAULT_TCP_UA_PORT),
                SecurityMode = MessageSecurityMode.None,
                SecurityPolicyUri = SecurityPolicies.None
            }, EndpointConfiguration.Create());

            return Session.Create(new ApplicationConfiguration { ApplicationName = "test" }, endpoint, false, "test", 60000,
                new UserIdentity(), null).Result;
        }

        private static NodeId Find(Session session, NodeId parent, string name)
        {
            session.Browse(null, null, parent, 0, BrowseDirection.Forward, ReferenceTypeIds.HierarchicalReferences, true, 0,
                out _, out var references);
            var reference = references.FirstOrDefault(x => x.BrowseName.Name == name);
            Assert.NotNull(reference);
            return ExpandedNodeId.ToNodeId(reference.NodeId, null);
        }

        [Fact]
        public void ATagIsExposedAndAWriteToItsNodeReachesTheTag()
        {
            using var context = MonTestServerContext.Create();
            MonTag tag = null;
            context.Edit(() =>
            {
                tag = context.TagManager.CreateTag(new MonTextId("T1"));
                tag.DataType = MonDataType.Double;
                tag.AccessRights = MonTagAccessRights.Read | MonTagAccessRights.Write;
            });
            context.StartRuntime();
            Assert.True(context.RuntimeContext.TryGetObject(tag.Stamp, out MonRuntimeTag runtimeTag));
            runtimeTag.SetValueAndRaiseWhenGood(12.5, 12.5, MonValueStatus.Good, DateTime.UtcNow);

            using var session = Connect();
            var tagsFolder = Find(session, ObjectIds.ObjectsFolder, "Tags");
            var tagNode = Find(session, tagsFolder, "T1");

            session.ReadValues(new[] { tagNode }, null, out var values, out var errors);
            Assert.True(ServiceResult.IsGood(errors[0]));
            Assert.Equal(12.5, values[0]);

            // The tag has no device: the write goes to the tag, which refuses it with its own status.
            var response = session.WriteAsync(null, new WriteValueCollection
            {
                new WriteValue { NodeId = tagNode, AttributeId = Attributes.Value, Value = new DataValue(new Variant(7.0)) }
            }, CancellationToken.None).Result;
            Assert.Equal(new MonRuntimeValueStatus(MonValueStatus.Bad).Code, response.Results[0].Code);
        }

        [Fact]
        public void ATagWithALongNumberInItsNameIsBrowsed()
        {
            using var context = MonTestServerContext.Create();
            context.Edit(() => context.TagManager.CreateTag(new MonTextId("Meter20241214103000")));
            context.StartRuntime();

            using var session = Connect();
            Find(session, Find(session, ObjectIds.ObjectsFolder, "Tags"), "Meter20241214103000");
        }
    }
}
