/*
 * Consumer that checks completed async jobs with a caller-supplied ready list.
 */
using System.Collections.Generic;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonAsyncJobConsumer
    {
        void CheckCompletedAsyncJobs(IList<MonAwaitExecutionItem> readyList);
    }
}
