/*
 * Describes the service that owns an OPC UA client Subscription and reports its lifecycle. It
 * raises plain EventHandler events when the subscription is created, modified or disposed and when
 * its monitored items change. Disposal is asynchronous and cancellable.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Addresses;
using Briretec.Mos.Devices.Runtime.OpcUaClient.Controllers;
using Opc.Ua.Client;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Services
{
	public interface IMonOpcUaObtainService
	{
        event EventHandler SubscriptionModified;
		event EventHandler MonitoredItemsModified;
		event EventHandler SubscriptionCreated;
		event EventHandler SubscriptionDisposed;

		/// <summary>
		/// The deleteSubscription flag is passed along with the token and chooses whether the
		/// subscription is deleted as part of disposal.
		/// </summary>
		Task DisposeSubscriptionAsync(bool deleteSubscription, CancellationToken cancellationToken);
        Subscription Subscription
        {
            get;
        }
	}
}
