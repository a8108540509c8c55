// Plain in-process stand-in for the OPC UA server library: the node manager of the standard nodes
// (Root, Objects, Types, Views and the Server object with the status a client's keep-alive reads).
using System;
using System.Collections.Generic;

namespace Opc.Ua.Server
{
    internal sealed class CoreNodeManager : CustomNodeManager2
    {
        private static readonly NodeId ServerStateDataType = new NodeId(852);

        private readonly IServerInternal _server;

        public CoreNodeManager(IServerInternal server) : base(server, NamespaceTable.OpcUaNamespaceUri)
        {
            _server = server;
        }

        public override void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            lock (Lock)
            {
                var root = CreateFolder(null, ObjectIds.RootFolder, "Root");
                CreateFolder(root, ObjectIds.ObjectsFolder, "Objects", out var objects);
                CreateFolder(root, ObjectIds.TypesFolder, "Types", out _);
                CreateFolder(root, ObjectIds.ViewsFolder, "Views", out _);

                var server = new BaseObjectState(objects)
                {
                    NodeId = ObjectIds.Server,
                    BrowseName = new QualifiedName("Server"),
                    DisplayName = new LocalizedText("Server"),
                    TypeDefinitionId = ObjectTypeIds.ServerType,
                    ReferenceTypeId = ReferenceTypeIds.HasComponent
                };

                objects.AddChild(server);

                var status = CreateVariable(server, VariableIds.Server_ServerStatus, "ServerStatus", null, null);

                CreateVariable(status, VariableIds.Server_ServerStatus_State, "State", ServerStateDataType,
                    (ISystemContext context, NodeState node, NumericRange indexRange, QualifiedName dataEncoding,
                        ref object value, ref StatusCode statusCode, ref DateTime timestamp) =>
                    {
                        value = (int)((_server as ServerInternalData)?.State ?? ServerState.Running);
                        timestamp = DateTime.UtcNow;
                        return ServiceResult.Good;
                    });

                CreateVariable(status, VariableIds.Server_ServerStatus_CurrentTime, "CurrentTime", DataTypeIds.UtcTime,
                    (ISystemContext context, NodeState node, NumericRange indexRange, QualifiedName dataEncoding,
                        ref object value, ref StatusCode statusCode, ref DateTime timestamp) =>
                    {
                        value = timestamp = DateTime.UtcNow;
                        return ServiceResult.Good;
                    });

                AddPredefinedNode(SystemContext, root);
            }
        }

        private static FolderState CreateFolder(NodeState parent, NodeId nodeId, string name)
        {
            return new FolderState(parent)
            {
                NodeId = nodeId,
                BrowseName = new QualifiedName(name),
                DisplayName = new LocalizedText(name),
                ReferenceTypeId = ReferenceTypeIds.Organizes
            };
        }

        private static void CreateFolder(FolderState parent, NodeId nodeId, string name, out FolderState folder)
        {
            folder = CreateFolder(parent, nodeId, name);
            parent.AddChild(folder);
        }

        private static BaseDataVariableState CreateVariable(NodeState parent, NodeId nodeId, string name, NodeId dataType,
            NodeValueEventHandler onReadValue)
        {
            var variable = new BaseDataVariableState(parent)
            {
                NodeId = nodeId,
                BrowseName = new QualifiedName(name),
                DisplayName = new LocalizedText(name),
                DataType = dataType,
                ReferenceTypeId = ReferenceTypeIds.HasComponent,
                AccessLevel = AccessLevels.CurrentRead,
                UserAccessLevel = AccessLevels.CurrentRead,
                OnReadValue = onReadValue
            };

            parent.AddChild(variable);
            return variable;
        }
    }
}
