/*
 * Exposes the server's HTTP API as POST endpoints under api/<action>. The endpoints read and write
 * tag values, report status and system info, and run long actions such as config upload, data
 * update or restart. OnActionExecuting authenticates each request except task polling, checks
 * MonPermission attributes and stores the found user in HttpContext.Items, where RunActionAsync
 * reads it; OnActionExecuted clears it again. Long actions pass through RunActionAsync, which runs
 * them inline or queues them and polls briefly, and BeginEndWrapper, which wraps each run in a
 * user session. Results are JSON serialized with MonJsonUtils default settings, and a
 * MonMajorErrorException becomes a 400 carrying its error type name.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Common.Runtime;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataSources.Runtime;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.ServerManagement;
using Briretec.Mos.Core.ServerManagement.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.License;
using Briretec.Mos.Server.Middlewares;
using Briretec.Mos.Server.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Abstractions;
using System.Runtime.InteropServices;
using TimeZoneConverter;

namespace Briretec.Mos.Server.Controllers
{
    /// <summary>
    /// The [action] token in the route comes from each method's ActionName, so for example
    /// GetRuntimeInfo is reached at api/getruntimeinfo. The filter overrides below run around every
    /// action of this controller.
    /// </summary>
    [Route("api/[action]")]
    public class ServerController : Controller
    {
        /// <summary>
        /// Byte limits passed to RequestSizeLimit: 25600 bytes (25 KiB) for small requests,
        /// 20,000,000 for value reads and writes and runtime info, and 60,000,000 for config
        /// uploads, data updates, change logs and task polling.
        /// </summary>
        private const int SMALL_DATA_MAX_BODY_SIZE = 25600;
        private const int MEDIUM_DATA_MAX_BODY_SIZE = 20000000;
        private const int BIG_DATA_MAX_BODY_SIZE = 60000000;
        /// <summary>
        /// RunActionAsync polls a freshly queued task FIRST_CHECK_TIME_ATTEMPT times, waiting
        /// FIRST_CHECK_TIME_DELAY (in MonClock.WaitAsync units) before each check. That gives up to
        /// 30 × 20 = 600 units before it answers 202 Accepted.
        /// </summary>
        private const int FIRST_CHECK_TIME_DELAY = 20;
        private const int FIRST_CHECK_TIME_ATTEMPT = 30;
        /// <summary>
        /// Key under which OnActionExecuting stores the authenticated MonRuntimeUser in
        /// HttpContext.Items for the rest of the request.
        /// </summary>
        private const string HTTP_CONTEXT_CURRENT_USER = "CURRENT_BRIRETEC_USER";

        /// <summary>
        /// Computed on the first GetStatus call and then reused for the life of the process,
        /// including the "Undefined" fallback if that first computation failed.
        /// </summary>
        private static MonTimeZoneInfo _localTimeZone;
        /// <summary>
        /// Built on the first GetSystemInfo call and reused for the life of the process, so time
        /// zones added to the host later are not listed.
        /// </summary>
        private static MonGetSystemInfoResponse _systemInfoResponse;

        readonly MonBackgroundTaskQueue _backgroundQueue;
        /// <summary>
        /// The background queue is injected and shared by RunActionAsync, which enqueues tasks, and
        /// by CheckTaskResult, which looks them up by Uid.
        /// </summary>
        public ServerController(MonBackgroundTaskQueue backgroundQueue)
        {
            _backgroundQueue = backgroundQueue ?? throw new ArgumentNullException(nameof(backgroundQueue));
        }

        /// <summary>
        /// Reads the routed method's MonPermission attributes (inherited ones included) so
        /// OnActionExecuting can test them. Any descriptor that is not a ControllerActionDescriptor
        /// throws ArgumentException.
        /// </summary>
        private static void GetActionMetadata(ActionDescriptor aspDescriptor, out ControllerActionDescriptor cad, out MonPermissionAttribute[] permissions)
        {
            var controllerAction = aspDescriptor as ControllerActionDescriptor;
            if (controllerAction == null)
                throw new ArgumentException(nameof(aspDescriptor));

            cad = controllerAction;
            permissions = cad.MethodInfo.GetCustomAttributes(typeof(MonPermissionAttribute), true).Cast<MonPermissionAttribute>().ToArray();
        }

        /// <summary>
        /// Runs before every action, and each check can end the request early. The order is:
        /// invalid model state gives 400, then checktaskresult skips authentication, then an
        /// unknown or missing basic-auth user gives 403, then a missing required permission gives
        /// 401. Only after all of them is the user stored for the action.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            base.OnActionExecuting(context);

            if (!context.ModelState.IsValid)
            {
                context.Result = BadRequest();
                return;
            }

            // Polling is exempt from authentication, so any caller that holds a task Uid can fetch
            // that task's result.
            if (context.ActionDescriptor is ControllerActionDescriptor controllerDescriptor && controllerDescriptor.ActionName == "checktaskresult")
                return;

            // MonServer is resolved from the request's service provider because filter methods get
            // no [FromServices] binding.
            if (IsForbidden(((MonServer)HttpContext.RequestServices.GetService(typeof(MonServer))).RuntimeContext, HttpContext, out var user))
            {
                context.Result = new StatusCodeResult(403);
                return;
            }

            // Each attribute may wrap several permissions. The request is rejected if the user
            // lacks any single one of them, in any attribute.
            GetActionMetadata(context.ActionDescriptor, out var cad, out var actionPermissions);
            // With no runtime context there is no user, who then has none of the action's rights.
            if (actionPermissions.Any(p => p.UnwrapPermissions().Any(@enum => user?.HasAccessTo(@enum) != true)))
            {
                context.Result = new StatusCodeResult(401);
                return;
            }

            // RunActionAsync reads this entry back as the user for the session opened by
            // BeginEndWrapper. ReadValue and WriteValue call IsForbidden again to get their user.
            context.HttpContext.Items[HTTP_CONTEXT_CURRENT_USER] = user;
        }

        /// <summary>
        /// Clears the stored user after the action. It also logs any exception the action threw as
        /// an Error event, without marking it handled, so the exception still propagates.
        /// </summary>
        public override void OnActionExecuted(ActionExecutedContext context)
        {
            base.OnActionExecuted(context);

            var server = (MonServer)HttpContext.RequestServices.GetService(typeof(MonServer));
            context.HttpContext.Items[HTTP_CONTEXT_CURRENT_USER] = null;

            if (context.Exception != null)
                server.Log(server, context.Exception.ToString(), MonLogEventType.Error);
        }

        /// <summary>
        /// Calls the proxy's Test and answers 200 with no body. It has no MonPermission, so any
        /// authenticated user, or any caller when there is no runtime context, can reach it.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("test")]
        [RequestSizeLimit(SMALL_DATA_MAX_BODY_SIZE)]
        public IActionResult Test([FromServices] MonServer server)
        {
            ((IMonServerProxy)server).Test();

            return Ok();
        }

        /// <summary>
        /// Returns the server's event log for the filter in the request body. A missing body gives
        /// 400.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("geteventlog")]
        [RequestSizeLimit(SMALL_DATA_MAX_BODY_SIZE)]
        [MonPermission(MonGeneralPermissions.ConnectOrSync)]
        public IActionResult GetEventLog([FromBody] MonEventLogRequest request, [FromServices] MonServer server)
        {
            if (request == null)
                return BadRequest();

            try
            {
                var response = ((IMonServerProxy)server).GetEventLog(request);

                return new ContentResult
                {
                    StatusCode = 200,
                    Content = JsonConvert.SerializeObject(response, MonJsonUtils.CreateDefaultSettings()),
                    ContentType = "application/json"
                };
            }
            catch (MonMajorErrorException e)
            {
                return BadRequest(e.ErrorType.ToString());
            }
        }

        /// <summary>
        /// Returns runtime information for the request as JSON. A missing body gives 400, and a
        /// MonMajorErrorException from the proxy gives 400 with its error type name.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("getruntimeinfo")]
        [RequestSizeLimit(MEDIUM_DATA_MAX_BODY_SIZE)]
        [MonPermission(MonGeneralPermissions.ConnectOrSync)]
        public IActionResult GetRuntimeInfo([FromBody] MonGetRuntimeInfoRequest request, [FromServices] MonServer server)
        {
            if (request == null)
                return BadRequest();

            try
            {
                var response = ((IMonServerProxy)server).GetRuntimeInfo(request);

                return new ContentResult
                {
                    StatusCode = 200,
                    Content = JsonConvert.SerializeObject(response, MonJsonUtils.CreateDefaultSettings()),
                    ContentType = "application/json"
                };
            }
            catch (MonMajorErrorException e)
            {
                return BadRequest(e.ErrorType.ToString());
            }
        }

        /// <summary>
        /// Returns true when the caller must be refused. With no runtime context it returns false
        /// and leaves user null. Otherwise it reads the basic-auth credentials and looks up the
        /// user object at the weak path built from the user name (Item1), so missing credentials or
        /// an unknown name give true.
        /// </summary>
        private static bool IsForbidden(MonRuntimeContext runtimeContext, HttpContext httpContext, out MonRuntimeUser user)
        {
            user = null;

            if (runtimeContext == null)
                return false;

            var credentials = MonBasicAuthMiddleware.GetCredentials(httpContext.Request);
            if (credentials == null || !runtimeContext.TryFindObject(MonPathUtils.GetUserWeakPath(credentials.Item1), out user))
                return true;

            return false;
        }

        /// <summary>
        /// Reads one result per requested path, in request order. An unknown path, a denied user or
        /// an unreadable tag becomes a Bad_* status entry instead of failing the whole request.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("readvalue")]
        [RequestSizeLimit(MEDIUM_DATA_MAX_BODY_SIZE)]
        public IActionResult ReadValue([FromBody] MonReadValueRequest request, [FromServices] MonServer server)
        {
            if (request == null)
                return BadRequest();

            if (!ModelState.IsValid)
                return BadRequest();

            // Authentication is repeated here to obtain the user, because this action does not
            // read the HttpContext.Items entry.
            if (IsForbidden(server.RuntimeContext, HttpContext, out var user))
                return Forbid();

            try
            {
                var results = new List<MonReadValueResult>();

                // A null path list is answered with 200 and an empty result array rather than 400.
                if (request.Paths == null)
                {
                    var response = new MonReadValueResponse(results.ToArray());
                    return new ContentResult
                    {
                        StatusCode = 200,
                        Content = JsonConvert.SerializeObject(response, MonJsonUtils.CreateDefaultSettings()),
                        ContentType = "application/json"
                    };
                }
                else
                {
                    foreach (var path in request.Paths)
                    {
                        if (server.RuntimeContext.TryFindObject(path, out IMonRuntimeValueContainer dataSource))
                        {
                            // Undefined means the object expresses no opinion of its own, so the
                            // user's category-level read right decides. Any result other than
                            // Denied or Undefined grants access without the category check.
                            MonLocalClientAccessResult hasPathAccess = MonLocalClientAccessResult.Undefined;

                            if (dataSource is IMonRuntimeLocalClientAccessObject accessObject)
                                hasPathAccess = accessObject.HasClientAccess(user, MonClientAccessPermissions.ReadValue);

                            // && binds tighter than ||. The condition reads as "Denied, or
                            // (Undefined and no category read right)".
                            if (hasPathAccess == MonLocalClientAccessResult.Denied || hasPathAccess == MonLocalClientAccessResult.Undefined && !user.HasReadValueAccess(dataSource.Category))
                            {
                                results.Add(new MonReadValueResult(MonValueStatus.Bad_UserAccessDenied));
                                continue;
                            }

                            // The user check comes before the tag's own Read flag, so a denied
                            // user gets Bad_UserAccessDenied even for a tag that is not readable.
                            if (!dataSource.AccessRights.HasFlag(MonTagAccessRights.Read))
                            {
                                results.Add(new MonReadValueResult(MonValueStatus.Bad_NotReadable));
                                continue;
                            }

                            // The result carries both the source and the actual value together
                            // with the status, UTC time and data type.
                            dataSource.GetValueState(out MonFinalValueState state);
                            results.Add(new MonReadValueResult(state.SourceValue, state.ActualValue, state.Status, state.UtcTime, dataSource.DataType));
                        }
                        else
                        {
                            results.Add(new MonReadValueResult(MonValueStatus.Bad_NotFound));
                        }
                    }

                    var response = new MonReadValueResponse(results.ToArray());
                    return new ContentResult
                    {
                        StatusCode = 200,
                        Content = JsonConvert.SerializeObject(response, MonJsonUtils.CreateDefaultSettings()),
                        ContentType = "application/json"
                    };
                }
            }
            catch (MonMajorErrorException e)
            {
                return BadRequest(e.ErrorType.ToString());
            }
        }

        /// <summary>
        /// Writes Values[i] to Paths[i] for each index and returns one result per path in the same
        /// order. Each path is judged on its own, so one failure does not stop the rest.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("writevalue")]
        [RequestSizeLimit(MEDIUM_DATA_MAX_BODY_SIZE)]
        public IActionResult WriteValue([FromBody] MonWriteValueRequest request, [FromServices] MonServer server)
        {
            if (request == null)
                return BadRequest();

            if (!ModelState.IsValid)
                return BadRequest();

            if (IsForbidden(server.RuntimeContext, HttpContext, out var user))
                return Forbid();

            try
            {
                var results = new List<MonWriteValueResult>();

                for (int i = 0; i < request.Paths.Length; i++)
                {
                    var path = request.Paths[i];
                    object value = request.Values[i];

                    // With no runtime context the null-conditional makes every path report
                    // Bad_NotFound.
                    if (server.RuntimeContext?.TryFindObject(path, out MonRuntimeTag tag) == true)
                    {
                        MonLocalClientAccessResult hasPathAccess = MonLocalClientAccessResult.Undefined;

                        if (tag is IMonRuntimeLocalClientAccessObject accessObject)
                            hasPathAccess = accessObject.HasClientAccess(user, MonClientAccessPermissions.WriteValue);

                        // Same rule as ReadValue: an explicit Denied always refuses, and Undefined
                        // defers to the user's category write right.
                        if (hasPathAccess == MonLocalClientAccessResult.Denied || hasPathAccess == MonLocalClientAccessResult.Undefined && !user.HasWriteValueAccess(tag.Category))
                        {
                            // Denied writes are stamped with DateTime.MinValue, while not-found
                            // and unexpected failures get the current UTC time.
                            results.Add(new MonWriteValueResult(MonValueStatus.Bad_UserAccessDenied, DateTime.MinValue));
                            continue;
                        }

                        try
                        {
                            MonFinalValueState state = tag.WriteValue(value);
                            MonWriteValueResult result = new MonWriteValueResult(state.Status, state.UtcTime);
                            results.Add(result);
                            continue;
                        }
                        catch (Exception)
                        {
                            MonWriteValueResult result = new MonWriteValueResult(MonValueStatus.Bad_UnexpectedError, DateTime.UtcNow);
                            results.Add(result);
                            continue;
                        }
                    }
                    else
                    {
                        MonWriteValueResult result = new MonWriteValueResult(MonValueStatus.Bad_NotFound, DateTime.UtcNow);
                        results.Add(result);
                    }
                }

                var response = new MonWriteValueResponse(results.ToArray());

                return new ContentResult
                {
                    StatusCode = 200,
                    Content = JsonConvert.SerializeObject(response, MonJsonUtils.CreateDefaultSettings()),
                    ContentType = "application/json"
                };
            }
            catch (MonMajorErrorException e)
            {
                return BadRequest(e.ErrorType.ToString());
            }
        }

        /// <summary>
        /// Reports uptime, counts, version, OPC UA endpoint state, server Uid and local time zone.
        /// It answers 404 when either the server manager or the OPC UA manager is not available.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("getstatus")]
        [RequestSizeLimit(SMALL_DATA_MAX_BODY_SIZE)]
        [MonPermission(MonGeneralPermissions.ConnectOrSync)]
        public IActionResult GetStatus([FromServices] MonServer server)
        {
            try
            {
                MonRuntimeServerManager serverManager = server.RuntimeContext?.ServerManager;
                IMonRuntimeOpcUaManager opcUaManager = server.RuntimeContext?.OpcUaManager;
                if (serverManager == null || opcUaManager == null)
                    return NotFound();

                if (_localTimeZone == null)
                    try
                    {
                        string iana;
                        // Windows gives Windows time-zone ids, which TZConvert maps to IANA names.
                        // Linux and macOS ids are used as they are, and any other platform drops
                        // to the fallback.
                        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                         iana = TZConvert.WindowsToIana(TimeZoneInfo.Local.Id); // TimeZoneConverter
                        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) || RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                            iana = TimeZoneInfo.Local.Id; // Already returns Iana time zone
                        else
                            throw new InvalidOperationException();
                        string displayName = TimeZoneInfo.Local.DisplayName;
                        _localTimeZone = new MonTimeZoneInfo(iana, displayName);
                    }
                    catch
                    {
                        // Any failure, such as an unmapped Windows id or an unsupported platform,
                        // is cached as "Undefined" and is not retried on later calls.
                        _localTimeZone = new MonTimeZoneInfo("Undefined", "(Undefined)");
                    }

                var response = new MonGetStatusResponse(
                        serverManager.StartTimeUtc,
                        serverManager.CurrentTimeUtc,
                        serverManager.ServerVersion,
                        serverManager.NumberOfTags,
                        serverManager.NumberOfDevices,
                        serverManager.NumberOfTimeSeries,
                        serverManager.NumberOfStores,
                        opcUaManager.UaTcpEndpointUrl,
                        opcUaManager.UaTcpIsRunning,
                        server.GetServerUid(),
                        _localTimeZone,
                        serverManager.NumberOfExpressions,
                        opcUaManager.ActualSessionCount);

                return new ContentResult
                {
                    StatusCode = 200,
                    Content = JsonConvert.SerializeObject(response, MonJsonUtils.CreateDefaultSettings()),
                    ContentType = "application/json"
                };
            }
            catch (MonMajorErrorException e)
            {
                return BadRequest(e.ErrorType.ToString());
            }
        }

        /// <summary>
        /// Lists the host's time zones with IANA ids and display names. The list is built once and
        /// served from the static cache afterwards.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("getsysteminfo")]
        [RequestSizeLimit(SMALL_DATA_MAX_BODY_SIZE)]
        [MonPermission(MonGeneralPermissions.ConnectOrSync)]
        public IActionResult GetSystemInfo()
        {
            try
            {
                if (_systemInfoResponse == null)
                {
                    List<MonTimeZoneInfo> timeZones = new List<MonTimeZoneInfo>();

                    // A zone whose id cannot be converted is left out silently, so the list may be
                    // shorter than GetSystemTimeZones returns.
                    foreach (TimeZoneInfo tz in TimeZoneInfo.GetSystemTimeZones())
                    {
                        try
                        {
                            string iana;
                            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                                iana = TZConvert.WindowsToIana(tz.Id); // TimeZoneConverter
                            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) || RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                                iana = tz.Id; // Already returns Iana time zone
                            else
                                throw new InvalidOperationException();
                            string displayName = tz.DisplayName;
                            var monTimeZoneInfo = new MonTimeZoneInfo(iana, displayName);
                            timeZones.Add(monTimeZoneInfo);
                        }
                        catch
                        {
                        }
                    }

                    _systemInfoResponse = new MonGetSystemInfoResponse(timeZones.ToArray());
                }

                return new ContentResult
                {
                    StatusCode = 200,
                    Content = JsonConvert.SerializeObject(_systemInfoResponse, MonJsonUtils.CreateDefaultSettings()),
                    ContentType = "application/json"
                };
            }
            catch (MonMajorErrorException e)
            {
                return BadRequest(e.ErrorType.ToString());
            }
        }

        /// <summary>
        /// Polling endpoint for tasks queued by RunActionAsync. It is exempt from the
        /// authentication checks in OnActionExecuting, and an unknown Uid gives 400 naming that
        /// Uid.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("checktaskresult")]
        [RequestSizeLimit(BIG_DATA_MAX_BODY_SIZE)]
        public IActionResult CheckTaskResult([FromQuery] Guid taskUid)
        {
            if (!_backgroundQueue.TryGetStatus(taskUid, out var completion))
                return BadRequest($"Failed to find task (Uid = {taskUid})");

            return GetTaskCompletionAction(completion);
        }

        /// <summary>
        /// Maps a task's status to a response. Completed gives 200 with the JSON response, or an
        /// empty 200 when the response is null. CompletedWithError gives 400 with the error type
        /// for a MonMajorErrorException and 500 with the message otherwise. Anything else gives
        /// 202.
        /// </summary>
        private IActionResult GetTaskCompletionAction(IMonCompletionStatusProvider completion)
        {
            if (completion.IsCompleted)
            {
                // A completed task in a state other than the two handled cases falls out of the
                // switch and is answered as still pending.
                switch (completion.State)
                {
                    case MonBackgroundTaskState.Completed:
                        if (completion.Response == null)
                            return Ok();

                        var serializedText = JsonConvert.SerializeObject(completion.Response, MonJsonUtils.CreateDefaultSettings());

                        return new ContentResult
                        {
                            StatusCode = 200,
                            Content = serializedText,
                            ContentType = "application/json"
                        };

                    case MonBackgroundTaskState.CompletedWithError:
                        if (completion.Error is MonMajorErrorException majorErrorException)
                            return BadRequest(majorErrorException.ErrorType.ToString());
                        else
                            return StatusCode(500, completion.Error.Message);
                }
            }

            // The 202 carries a Location URL to checktaskresult with this task's Uid so the client
            // knows where to poll. When the reporter has display text, the body also carries that
            // text and the Uid.
            string url = Url.Action("checktaskresult", "api", new { taskUid = completion.Uuid });
            string displayText = completion.Reporter?.GetDisplayText();
            if (displayText != null)
            {
                var response = new MonCheckTaskResultResponse(displayText, completion.Uuid);
                return Accepted(url, response);
            }
            else
            {
                return Accepted(url);
            }
        }

        /// <summary>
        /// Runs one action inside a session for the requesting user. If the session cannot be
        /// opened, or it opens while the change tracker's undo stack still holds entries, the run
        /// stops with HasUncommittedChanges. The finally block always closes the session and writes
        /// an Audit entry with the action hint and the elapsed milliseconds.
        /// </summary>
        private static MonActionResponse BeginEndWrapper(MonTaskRunParametersBase parameters, Func<MonTaskRunParametersBase, CancellationToken, MonActionResponse> invoke, CancellationToken cancellationToken)
        {
            var server = (MonServer)parameters.Proxy;
            // Start of the elapsed-time measurement: the audit message subtracts this uptime
            // reading from a second one taken in the finally block.
            long tickBeginMs = MonDateTimeUtils.UptimeMilliseconds;
            try
            {
                if (server.OpenSession(parameters.User))
                {
                    if (server.ChangeTracker.UndoStack.Any())
                        throw new MonMajorErrorException(Resources.Error_ServerHasUncommittedChangesTryAgainLater, MonMajorErrorType.HasUncommittedChanges);
                }
                else
                {
                    throw new MonMajorErrorException(Resources.Error_ServerHasUncommittedChangesTryAgainLater, MonMajorErrorType.HasUncommittedChanges);
                }

                return invoke(parameters, cancellationToken);
            }
            finally
            {
                // CloseSession also runs when OpenSession returned false or the action threw.
                server.CloseSession();

                string message = $"The action ({parameters.Hint}) was completed in {MonDateTimeUtils.UptimeMilliseconds - tickBeginMs}ms";
                server.Log(server, message, MonLogEventType.Audit);
            }
        }

        /// <summary>
        /// Runs an action inline only when the request explicitly sets RunInBackground to false. A
        /// null request, as GetData and Restart pass, makes request?.RunInBackground null, which is
        /// not false, so those actions always go to the background queue.
        /// </summary>
        private async Task<IActionResult> RunActionAsync<TRequest>(MonServer server, TRequest request, Func<MonTaskRunParametersBase, CancellationToken, MonActionResponse> coreAction, string hint, CancellationToken cancellationToken) where TRequest : MonLongActionRequest
        {
            // This is the user OnActionExecuting stored. It is null when there was no runtime
            // context.
            MonRuntimeUser user = HttpContext.Items[HTTP_CONTEXT_CURRENT_USER] as MonRuntimeUser;
            if (request?.RunInBackground == false)
            {
                var info = new MonTaskRunParameters(server, user, request, server)
                {
                    Hint = hint,
                    Reporter = new MonProgressReporter(MonProgressReportStage.BEGIN_ACTION)
                };

                try
                {
                    // Inline path: a null response becomes an empty 200, a MonMajorErrorException
                    // becomes 400 with its type name, and any other exception becomes 500 with its
                    // message.
                    MonActionResponse response = BeginEndWrapper(info, (i, c) => coreAction(i, c), cancellationToken);
                    if (response == null)
                        return Ok();

                    return new ContentResult
                    {
                        StatusCode = 200,
                        Content = JsonConvert.SerializeObject(response, MonJsonUtils.CreateDefaultSettings()),
                        ContentType = "application/json"
                    };
                }
                catch (MonMajorErrorException domainEx)
                {
                    return BadRequest(domainEx.ErrorType.ToString());
                }
                catch (Exception ex)
                {
                    return StatusCode(500, ex.Message);
                }
            }

            // Background path: the queued delegate hands BeginEndWrapper the request's
            // cancellationToken captured here, not the token the queue passes as c.
            MonBackgroundTask task = new MonBackgroundTask(server, user, (i, c) => BeginEndWrapper(i, coreAction, cancellationToken))
            {
                Hint = hint,
                Parameter = server,
                Request = request,
                Reporter = new MonProgressReporter(MonProgressReportStage.BEGIN_ACTION)
            };

            // A full queue is refused with 400 TaskQueueIsFull and the action never runs.
            if (!_backgroundQueue.Enqueue(task))
                return BadRequest(MonMajorErrorType.TaskQueueIsFull.ToString());

            // Polls briefly so a quick task can be answered in this same request. For example, a
            // task that finishes after 3 waits is returned directly, while one still running after
            // the 30th wait falls through to the 202 below.
            for (int iteration = 0; iteration < FIRST_CHECK_TIME_ATTEMPT; iteration++)
            {
                try
                {
                    await MonClock.WaitAsync(FIRST_CHECK_TIME_DELAY, cancellationToken);

                    // A task that is no longer known to the queue gives 500 rather than a 202 link
                    // that could not be polled.
                    if (!_backgroundQueue.TryGetStatus(task.Uuid, out var status))
                        return StatusCode(500, "Something went wrong. Can't get task completion info.");

                    if (status.IsCompleted)
                        return GetTaskCompletionAction(status);
                }
                catch (OperationCanceledException)
                {
                }
            }

            // After the polling budget the task object itself is used as the status source, which
            // normally yields 202 with a polling link.
            return GetTaskCompletionAction(task);
        }

        /// <summary>
        /// Updates server data from the request body, passing the progress reporter along. There is
        /// no MonPermission here, so only the authentication in OnActionExecuting applies.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("updatedata")]
        [RequestSizeLimit(BIG_DATA_MAX_BODY_SIZE)]
        public async Task<IActionResult> UpdateData([FromBody] MonUpdateDataRequest request, [FromServices] MonServer server, CancellationToken cancellationToken)
        {
            return await RunActionAsync(server, request, (info, ct) => info.Proxy.UpdateData((MonUpdateDataRequest)info.Request, info.Reporter), ControllerContext.ActionDescriptor.ActionName, cancellationToken);
        }

        /// <summary>
        /// Fetches the server's data. No request body is bound, so this action always runs on the
        /// background queue.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("getdata")]
        [RequestSizeLimit(SMALL_DATA_MAX_BODY_SIZE)]
        [MonPermission(MonGeneralPermissions.ConnectOrSync)]
        public async Task<IActionResult> GetData([FromServices] MonServer server, CancellationToken cancellationToken)
        {
            return await RunActionAsync(server, null as MonLongActionRequest, (i, c) => i.Proxy.GetData(), ControllerContext.ActionDescriptor.ActionName, cancellationToken);
        }

        /// <summary>
        /// Fetches the change log selected by the request.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("getchangelog")]
        [RequestSizeLimit(BIG_DATA_MAX_BODY_SIZE)]
        [MonPermission(MonGeneralPermissions.ConnectOrSync)]
        public async Task<IActionResult> GetChangeLog([FromBody] MonGetChangeLogActionRequest request, [FromServices] MonServer server, CancellationToken cancellationToken)
        {
            return await RunActionAsync(server, request, (i, c) => i.Proxy.GetChangeLog((MonGetChangeLogActionRequest)i.Request), ControllerContext.ActionDescriptor.ActionName, cancellationToken);
        }

        /// <summary>
        /// Installs the uploaded license. Each of these long actions casts info.Request back to its
        /// own request type, which works because RunActionAsync stores the bound request unchanged
        /// in the parameters.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("uploadlicense")]
        [RequestSizeLimit(SMALL_DATA_MAX_BODY_SIZE)]
        [MonPermission(MonGeneralPermissions.UploadLicense)]
        public async Task<IActionResult> UploadLicense([FromBody] MonUploadLicenseRequest request, [FromServices] MonServer server, CancellationToken cancellationToken)
        {
            return await RunActionAsync(server, request, (i, c) => i.Proxy.UploadLicense((MonUploadLicenseRequest)i.Request), ControllerContext.ActionDescriptor.ActionName, cancellationToken);
        }

        /// <summary>
        /// Returns the server configuration described by the request. It is guarded by the
        /// UploadConfig permission attribute.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("getconfig")]
        [RequestSizeLimit(SMALL_DATA_MAX_BODY_SIZE)]
        [MonPermission(MonGeneralPermissions.UploadConfig)]
        public async Task<IActionResult> GetConfig([FromBody] MonDownloadConfigRequest request, [FromServices] MonServer server, CancellationToken cancellationToken)
        {
            return await RunActionAsync(server, request, (i, c) => i.Proxy.GetConfig((MonDownloadConfigRequest)i.Request), ControllerContext.ActionDescriptor.ActionName, cancellationToken);
        }

        /// <summary>
        /// Applies an uploaded configuration with progress reporting. It is guarded by the
        /// DownloadConfig permission attribute.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("uploadconfig")]
        [RequestSizeLimit(BIG_DATA_MAX_BODY_SIZE)]
        [MonPermission(MonGeneralPermissions.DownloadConfig)]
        public async Task<IActionResult> UploadConfig([FromBody] MonUploadConfigRequest request, [FromServices] MonServer server, CancellationToken cancellationToken)
        {
            return await RunActionAsync(server, request, (i, c) => i.Proxy.UploadConfig((MonUploadConfigRequest)i.Request, i.Reporter), ControllerContext.ActionDescriptor.ActionName, cancellationToken);
        }

        /// <summary>
        /// Restarts the server with progress reporting. The delegate returns null, so a completed
        /// restart is answered with an empty 200, and with no request body it always runs in the
        /// background.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [ActionName("restart")]
        [RequestSizeLimit(SMALL_DATA_MAX_BODY_SIZE)]
        [MonPermission(MonGeneralPermissions.Restart)]
        public async Task<IActionResult> Restart([FromServices] MonServer server, CancellationToken cancellationToken)
        {
            return await RunActionAsync(server, null as MonLongActionRequest, (i, c) => { i.Proxy.Restart(i.Reporter); return null; }, ControllerContext.ActionDescriptor.ActionName, cancellationToken);
        }
    }
}
