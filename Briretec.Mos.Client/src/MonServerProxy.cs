/*
 * Sends monitoring-server actions as HTTPS POST requests with JSON bodies and turns the replies
 * into typed response objects or exceptions. Every public call, sync or async, goes through
 * DoRequest or DoRequestAsync, which builds the URL from the connection data and the action name,
 * adds Basic authorization and User-Agent headers, and posts the serialized request. A 202
 * Accepted reply starts a polling loop: the client waits, then posts an empty body to the returned
 * Location until a final answer arrives. Error statuses pass through the default handler, which
 * maps known cases to fault exceptions before a generic failure is thrown. The static helpers
 * build a short-lived proxy per call around the caller's shared socket handler.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Client.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Client {
  public class MonServerProxy : IMonServerProxy {
    private readonly Version _version;
    private readonly MonConnectionData _connectionData;
    /// <summary>
    /// Handler shared with every HttpClient this proxy creates; each client is built with
    /// disposeHandler false, so the handler outlives the clients and stays owned by the caller.
    /// </summary>
    private readonly SocketsHttpHandler _socketHandler;

    /// <summary>
    /// Only stores its arguments; no connection is made and nothing is checked until the first
    /// request.
    /// </summary>
    public MonServerProxy(MonConnectionData connectionData, Version version, SocketsHttpHandler socketHandler) {
      _connectionData = connectionData;
      _socketHandler = socketHandler;
      _version = version;
    }

    /// <summary>
    /// Round trip used only for its side effects: the response is discarded, so success means no
    /// exception was thrown by DoRequest.
    /// </summary>
    public void Test() {
      DoRequest<MonActionResponse>(null, "test");
    }

    public MonGetDataResponse GetData() {
      return DoRequest<MonGetDataResponse>(null, "getdata");
    }

    public async Task<MonGetDataResponse> GetDataAsync(CancellationToken cancellation) {
      return await DoRequestAsync<MonGetDataResponse>(null, "getdata", null, cancellation);
    }

    public MonGetChangeLogActionResponse GetChangeLog(MonGetChangeLogActionRequest request) {
      return DoRequest<MonGetChangeLogActionResponse>(request, "getchangelog");
    }

    public async Task<MonGetChangeLogActionResponse> GetChangeLogAsync(MonGetChangeLogActionRequest request, CancellationToken cancellation) {
      return await DoRequestAsync<MonGetChangeLogActionResponse>(request, "getchangelog", null, cancellation);
    }

    public MonEventLogResponse GetEventLog(MonEventLogRequest request) {
      return DoRequest<MonEventLogResponse>(request, "geteventlog");
    }

    public async Task<MonEventLogResponse> GetEventLogAsync(MonEventLogRequest request, CancellationToken cancellationToken) {
      return await DoRequestAsync<MonEventLogResponse>(request, "geteventlog", null, cancellationToken);
    }

    /// <summary>
    /// Static helpers like this one build a throwaway proxy from the given settings, so one call
    /// needs no long-lived instance; the handler is still reused, not disposed.
    /// </summary>
    public static MonGetRuntimeInfoResponse GetRuntimeInfo(MonGetRuntimeInfoRequest request, MonConnectionData connectionData, Version clientVersion, SocketsHttpHandler socketsHandler) {
      MonServerProxy proxy = new MonServerProxy(connectionData, clientVersion, socketsHandler);
      return proxy.DoRequest<MonGetRuntimeInfoResponse>(request, "getruntimeinfo");
    }

    /// <summary>
    /// Builds a second proxy from this instance's own fields, which gives the same request as
    /// calling DoRequest here.
    /// </summary>
    public MonGetRuntimeInfoResponse GetRuntimeInfo(MonGetRuntimeInfoRequest request) {
      return GetRuntimeInfo(request, _connectionData, _version, _socketHandler);
    }

    public async Task<MonGetRuntimeInfoResponse> GetRuntimeInfoAsync(MonGetRuntimeInfoRequest request, CancellationToken cancellationToken) {
      return await DoRequestAsync<MonGetRuntimeInfoResponse>(request, "getruntimeinfo", null, cancellationToken);
    }

    public static MonReadValueResponse ReadValue(MonReadValueRequest request, MonConnectionData connectionData, Version clientVersion, SocketsHttpHandler socketsHandler) {
      MonServerProxy proxy = new MonServerProxy(connectionData, clientVersion, socketsHandler);
      return proxy.DoRequest<MonReadValueResponse>(request, "readvalue");
    }

    public static async Task<MonReadValueResponse> ReadValueAsync(MonReadValueRequest request, MonConnectionData connectionData, Version clientVersion, SocketsHttpHandler socketsHandler, CancellationToken cancellationToken) {
      MonServerProxy proxy = new MonServerProxy(connectionData, clientVersion, socketsHandler);
      return await proxy.DoRequestAsync<MonReadValueResponse>(request, "readvalue", null, cancellationToken);
    }

    public static MonWriteValueResponse WriteValue(MonWriteValueRequest request, MonConnectionData connectionData, Version clientVersion, SocketsHttpHandler socketsHandler) {
      MonServerProxy proxy = new MonServerProxy(connectionData, clientVersion, socketsHandler);
      return proxy.DoRequest<MonWriteValueResponse>(request, "writevalue");
    }

    public static async Task<MonWriteValueResponse> WriteValueAsync(MonWriteValueRequest request, MonConnectionData connectionData, Version clientVersion, SocketsHttpHandler socketsHandler, CancellationToken cancellationToken) {
      MonServerProxy proxy = new MonServerProxy(connectionData, clientVersion, socketsHandler);
      return await proxy.DoRequestAsync<MonWriteValueResponse>(request, "writevalue", null, cancellationToken);
    }

    public MonUploadLicenseResponse UploadLicense(MonUploadLicenseRequest request) {
      return DoRequest<MonUploadLicenseResponse>(request, "uploadlicense");
    }

    public async Task<MonUploadLicenseResponse> UploadLicenseAsync(MonUploadLicenseRequest request, CancellationToken cancellationToken) {
      return await DoRequestAsync<MonUploadLicenseResponse>(request, "uploadlicense", null, cancellationToken);
    }

    public MonDownloadConfigResponse GetConfig(MonDownloadConfigRequest request) {
      return DoRequest<MonDownloadConfigResponse>(request, "getconfig");
    }

    public async Task<MonDownloadConfigResponse> GetConfigAsync(MonDownloadConfigRequest request, CancellationToken cancellationToken) {
      return await DoRequestAsync<MonDownloadConfigResponse>(request, "getconfig", null, cancellationToken);
    }

    /// <summary>
    /// A null request makes DoRequest post an empty body, so status and system-info queries carry
    /// no payload.
    /// </summary>
    public static MonGetStatusResponse GetStatus(MonConnectionData connectionData, Version clientVersion, SocketsHttpHandler socketsHandler) {
      MonServerProxy proxy = new MonServerProxy(connectionData, clientVersion, socketsHandler);
      return proxy.DoRequest<MonGetStatusResponse>(null, "getstatus");
    }

    public static async Task<MonGetStatusResponse> GetStatusAsync(MonConnectionData connectionData, Version clientVersion, SocketsHttpHandler socketsHandler, CancellationToken cancellationToken) {
      MonServerProxy proxy = new MonServerProxy(connectionData, clientVersion, socketsHandler);
      return await proxy.DoRequestAsync<MonGetStatusResponse>(null, "getstatus", null, cancellationToken);
    }

    public static MonGetSystemInfoResponse GetSystemInfo(MonConnectionData connectionData, Version clientVersion, SocketsHttpHandler socketsHandler) {
      MonServerProxy proxy = new MonServerProxy(connectionData, clientVersion, socketsHandler);
      return proxy.DoRequest<MonGetSystemInfoResponse>(null, "getsysteminfo");
    }

    public static async Task<MonGetSystemInfoResponse> GetSystemInfoAsync(MonConnectionData connectionData, Version clientVersion, SocketsHttpHandler socketsHandler, CancellationToken cancellationToken) {
      MonServerProxy proxy = new MonServerProxy(connectionData, clientVersion, socketsHandler);
      return await proxy.DoRequestAsync<MonGetSystemInfoResponse>(null, "getsysteminfo", null, cancellationToken);
    }

    public async Task TestAsync(CancellationToken cancellationToken) {
      await DoRequestAsync<MonActionResponse>(null, "test", null, cancellationToken);
    }

    /// <summary>
    /// Throws a fault for recognized error statuses and returns normally otherwise, leaving the
    /// caller to throw its generic exception; 403 maps to the bad-credentials fault and 401 to the
    /// access-denied fault, both naming the configured user.
    /// </summary>
    private void UseDefaultWebExceptionHandler(MonActionRequest request, HttpResponseMessage response) {
      if (response.StatusCode == HttpStatusCode.Forbidden)
        throw MonMajorErrorUtils.GetBadCredentialsFault(_connectionData.Username);
      else if (response.StatusCode == HttpStatusCode.Unauthorized)
        throw MonMajorErrorUtils.GetAccessDeniedFault(_connectionData.Username);
      else if (response.StatusCode == HttpStatusCode.InternalServerError)
        throw MonMajorErrorUtils.GetInternalErrorFault(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
      else if (response.StatusCode == HttpStatusCode.UpgradeRequired) {
        string content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        // Prefix match ignores case. For example, a body of "NotSupportedClientVersion:2.1" splits
        // into two parts, "2.1" parses, and the fault carries both the client and the server
        // version; a body with no colon or an unparsable version throws nothing here.
        if (content.StartsWith(MonMajorErrorType.NotSupportedClientVersion.ToString(), StringComparison.OrdinalIgnoreCase)) {
          string[] codeContentPair = content.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
          if (codeContentPair.Length == 2) {
            if (Version.TryParse(codeContentPair[1], out Version serverVersion)) {
              throw MonMajorErrorUtils.GetNotSupportedClientVersionFault(_version, serverVersion);
            }
          }
        }
      }
      else if (response.StatusCode == HttpStatusCode.BadRequest) {
        // Bodies are compared exactly and case-sensitively, unlike the prefix test above; any
        // other text falls through to the caller's generic exception.
        string content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        if (content == "HasUncommittedChanges")
          throw MonMajorErrorUtils.GetHasUncommittedChangesFault();
        if (content == "TaskQueueIsFull")
          throw MonMajorErrorUtils.GetTaskQueueIsFullError();
        // This code is only recognized for change-log requests, where the fault reports the
        // LastRecordId that was sent.
        if (request is MonGetChangeLogActionRequest getChangeLogRequest) {
          if (content == "TransactionWithUidNotFound")
            throw MonMajorErrorUtils.GetTransactionUidNotFound(getChangeLogRequest.LastRecordId);
        }
      }
    }

    private T DoRequest<T>(MonActionRequest request, string actionName) where T : MonActionResponse {
      string url = $"https://{_connectionData.Host}:{_connectionData.Port}/api/{actionName}";
      // disposeHandler false keeps the shared _socketHandler alive when this client is disposed at
      // the end of the call.
      using (HttpClient httpClient = new HttpClient(_socketHandler ,false)) {
        // Timeout is in milliseconds, so 30000 gives 30 seconds; HttpClient rejects a value of
        // zero or less. When it expires the client cancels, which the catch below turns into a
        // TimeoutException.
        httpClient.Timeout = TimeSpan.FromMilliseconds(_connectionData.Timeout);

        string webUserAgent = string.Format(MonInteractionUtils.USER_AGENT_VALUE_FORMAT, _version);
        httpClient.DefaultRequestHeaders.Add("User-Agent", webUserAgent);

        // Basic scheme: "user:pw" is UTF-8 encoded and then Base64 encoded, so a username "a" with
        // password "b" sends "Basic YTpi".
        string authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(_connectionData.Username + ":" + _connectionData.Password));
        httpClient.DefaultRequestHeaders.Add("Authorization", $"Basic {authInfo}");

        JsonSerializer serializer = MonJsonUtils.CreateDefaultSerializer();

        MemoryStream requestStream;
        // leaveOpen true keeps the memory stream usable after the writer is disposed, and
        // disposing flushes the JSON into it.
        if (request != null) {
          requestStream = new MemoryStream();
          using (StreamWriter sw = new StreamWriter(requestStream, null, -1, true))
            serializer.Serialize(sw, request);
        }
        else requestStream = new MemoryStream(Array.Empty<byte>());
        // Rewinds the stream after writing; without this StreamContent would start at the end and
        // send an empty body.
        requestStream.Seek(0L, SeekOrigin.Begin);

        // The first pass posts the original body to the action URL; after a 202 both are swapped
        // for the poll URL and an empty body. The loop ends only by a return or a throw.
        string nextUrl = url;
        MemoryStream nextRequestStream = requestStream;
        while (true) {
          // Disposing the content also disposes the stream it wraps, so each pass needs a fresh
          // stream, which the 202 branch supplies.
          using (StreamContent content = new StreamContent(nextRequestStream)) {
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            try {
              // Blocks on the async call; this path takes no cancellation token, so only the
              // client timeout can interrupt it.
              using (HttpResponseMessage httpResponse = httpClient.PostAsync(nextUrl, content).GetAwaiter().GetResult()) {
                if (httpResponse.IsSuccessStatusCode) {
                  Stream responseStream = httpResponse.Content.ReadAsStreamAsync().GetAwaiter().GetResult();
                  // 202 means the server is still working: the Location header is required because
                  // it gives the address to poll next.
                  if (httpResponse.StatusCode == HttpStatusCode.Accepted) {
                    if (httpResponse.Headers.Location is null)
                      throw new InvalidOperationException($"Bad response from the HTTP server. Accept (202) response does not contain Location-Header");

                    if (responseStream.Length > 0) {
                      using (StreamReader sr = new StreamReader(responseStream))
                      using (JsonReader jsonReader = new JsonTextReader(sr)) {
                        MonCheckTaskResultResponse checkTaskResultResponse = serializer.Deserialize<MonCheckTaskResultResponse>(jsonReader);
                      }
                    }

                    // The delay comes from MonHttpUtils.GetRetryAfterMillis, which reads the
                    // response and is passed DEFAULT_RETRY_AFTER_MILLIS as its default; the next
                    // poll waits that long.
                    int sleep = MonHttpUtils.GetRetryAfterMillis(httpResponse, MonInteractionUtils.DEFAULT_RETRY_AFTER_MILLIS);
                    BriretecUtils.SleepUtils(() => sleep);
                    Uri nextResponseUri = new Uri($"https://{_connectionData.Host}:{_connectionData.Port}" + httpResponse.Headers.Location);
                    nextUrl = nextResponseUri.ToString();
                    // Poll requests carry an empty body.
                    nextRequestStream = new MemoryStream();
                    continue;
                  }
                  else {
                    // Any final success status other than 202 ends the loop. An empty body returns
                    // null, since T is a reference type, so callers may receive null.
                    if (responseStream.Length > 0) {
                      using (StreamReader sr = new StreamReader(responseStream))
                        return (T)serializer.Deserialize(sr, typeof(T));
                    }

                    return default(T);
                  }
                }

                // Runs only for non-success statuses, because every success branch above returns
                // or continues.
                UseDefaultWebExceptionHandler(request, httpResponse);

                // Reached when the handler did not recognize the error; the status and body text
                // go into the exception message.
                if (!httpResponse.IsSuccessStatusCode) {
                  string responseText = httpResponse.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                  throw new SomethingWentWrongException($"Bad response from the HTTP server. Code = {httpResponse.StatusCode}, Content = {responseText}");
                }
                continue;
              }
            }
            catch (OperationCanceledException) {
              throw new TimeoutException(Resources.Error_MonServerProxy_DoRequest_Connection_attempt_has_timed_out);
            }
          }
        }
      }
    }

    /// <summary>
    /// Async twin of UseDefaultWebExceptionHandler with the same mapping; only the body reads are
    /// awaited.
    /// </summary>
    private async Task UseDefaultWebExceptionHandlerAsync(MonActionRequest request, HttpResponseMessage response) {
      if (response.StatusCode == HttpStatusCode.Forbidden)
        throw MonMajorErrorUtils.GetBadCredentialsFault(_connectionData.Username);
      else if (response.StatusCode == HttpStatusCode.Unauthorized)
        throw MonMajorErrorUtils.GetAccessDeniedFault(_connectionData.Username);
      else if (response.StatusCode == HttpStatusCode.InternalServerError)
        throw MonMajorErrorUtils.GetInternalErrorFault(await response.Content.ReadAsStringAsync());
      else if (response.StatusCode == HttpStatusCode.UpgradeRequired) {
        string content = await response.Content.ReadAsStringAsync();
        if (content.StartsWith(MonMajorErrorType.NotSupportedClientVersion.ToString(), StringComparison.OrdinalIgnoreCase)) {
          string[] codeContentPair = content.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
          if (codeContentPair.Length == 2) {
            if (Version.TryParse(codeContentPair[1], out Version serverVersion)) {
              throw MonMajorErrorUtils.GetNotSupportedClientVersionFault(_version, serverVersion);
            }
          }
        }
      }
      else if (response.StatusCode == HttpStatusCode.BadRequest) {
        string content = await response.Content.ReadAsStringAsync();
        if (content == "HasUncommittedChanges")
          throw MonMajorErrorUtils.GetHasUncommittedChangesFault();
        if (content == "TaskQueueIsFull")
          throw MonMajorErrorUtils.GetTaskQueueIsFullError();
        if (request is MonGetChangeLogActionRequest getChangeLogRequest) {
          if (content == "TransactionWithUidNotFound")
            throw MonMajorErrorUtils.GetTransactionUidNotFound(getChangeLogRequest.LastRecordId);
        }
      }
    }

    /// <summary>
    /// Same flow as DoRequest, but the token is passed to each POST, and an optional reporter gets
    /// the server's status text while polling and a completion signal at the end.
    /// </summary>
    private async Task<T> DoRequestAsync<T>(MonActionRequest request, string actionName, IMonHttpProgressReporter reporter, CancellationToken cancellationToken) where T : MonActionResponse {
      string url = $"https://{_connectionData.Host}:{_connectionData.Port}/api/{actionName}";
      using (HttpClient httpClient = new HttpClient(_socketHandler, false)) {
        httpClient.Timeout = TimeSpan.FromMilliseconds(_connectionData.Timeout);

        string webUserAgent = string.Format(MonInteractionUtils.USER_AGENT_VALUE_FORMAT, _version);
        httpClient.DefaultRequestHeaders.Add("User-Agent", webUserAgent);

        string authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(_connectionData.Username + ":" + _connectionData.Password));
        httpClient.DefaultRequestHeaders.Add("Authorization", $"Basic {authInfo}");

        JsonSerializer serializer = MonJsonUtils.CreateDefaultSerializer();

        MemoryStream requestStream;
        if (request != null) {
          requestStream = new MemoryStream();
          using (StreamWriter sw = new StreamWriter(requestStream, null, -1, true))
            serializer.Serialize(sw, request);
        }
        else requestStream = new MemoryStream(Array.Empty<byte>());
        requestStream.Seek(0L, SeekOrigin.Begin);

        string nextUrl = url;
        MemoryStream nextRequestStream = requestStream;
        while (true) {
          using (StreamContent content = new StreamContent(nextRequestStream)) {
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            try {
              using (HttpResponseMessage httpResponse = await httpClient.PostAsync(nextUrl, content, cancellationToken)) {
                if (httpResponse.IsSuccessStatusCode) {
                  Stream responseStream = await httpResponse.Content.ReadAsStreamAsync();
                  if (httpResponse.StatusCode == HttpStatusCode.Accepted) {
                    if (httpResponse.Headers.Location is null)
                      throw new InvalidOperationException($"Bad response from the HTTP server. Accept (202) response does not contain Location-Header");

                    if (responseStream.Length > 0) {
                      using (StreamReader sr = new StreamReader(responseStream))
                      using (JsonReader jsonReader = new JsonTextReader(sr)) {
                        // A 202 body, when present, holds the task's progress; its StatusMessage
                        // is forwarded with the completion flag false.
                        MonCheckTaskResultResponse checkTaskResultResponse = serializer.Deserialize<MonCheckTaskResultResponse>(jsonReader);
                        if (checkTaskResultResponse != null)
                          reporter?.SetStatus(checkTaskResultResponse.StatusMessage, false);
                      }
                    }

                    // Waits the same retry delay as the sync path, through MonClock, before the
                    // next poll.
                    await MonClock.WaitAsync(MonHttpUtils.GetRetryAfterMillis(httpResponse, MonInteractionUtils.DEFAULT_RETRY_AFTER_MILLIS));
                    Uri nextResponseUri = new Uri($"https://{_connectionData.Host}:{_connectionData.Port}" + httpResponse.Headers.Location);
                    nextUrl = nextResponseUri.ToString();
                    nextRequestStream = new MemoryStream();
                    continue;
                  }
                  else {
                    // Marks the work complete before the body is parsed, so the reporter is also
                    // closed when the body is empty.
                    reporter?.SetStatus(null, true);
                    if (responseStream.Length > 0) {
                      using (StreamReader sr = new StreamReader(responseStream))
                        return (T)serializer.Deserialize(sr, typeof(T));
                    }

                    return default(T);
                  }
                }

                // The reporter is closed before any error is thrown, so a failed request does not
                // leave progress shown as running.
                reporter?.SetStatus(null, true);
                await UseDefaultWebExceptionHandlerAsync(request, httpResponse);

                if (!httpResponse.IsSuccessStatusCode) {
                  string responseText = await httpResponse.Content.ReadAsStringAsync();
                  throw new SomethingWentWrongException($"Bad response from the HTTP server. Code = {httpResponse.StatusCode}, Content = {responseText}");
                }
                continue;
              }
            }
            catch (OperationCanceledException) {
              // Cancellation by the caller's token stays an OperationCanceledException; any other
              // cancellation comes from the client timeout and becomes a TimeoutException.
              if (cancellationToken.IsCancellationRequested)
                throw new OperationCanceledException("The operation was canceled by the user");
              throw new TimeoutException(Resources.Error_MonServerProxy_DoRequest_Connection_attempt_has_timed_out);
            }
          }
        }
      }
    }

    public MonUpdateDataResponse UpdateData(MonUpdateDataRequest request, IMonProgressReporter reporter) {
      return DoRequest<MonUpdateDataResponse>(request, "updatedata");
    }

    public async Task<MonUpdateDataResponse> UpdateDataAsync(MonUpdateDataRequest request, IMonProgressReporter reporter, CancellationToken cancellationToken) {
      // The as-cast yields null for reporters that do not implement IMonHttpProgressReporter, and
      // DoRequestAsync then skips every status update.
      IMonHttpProgressReporter httpReporter = reporter as IMonHttpProgressReporter;
      return await DoRequestAsync<MonUpdateDataResponse>(request, "updatedata", httpReporter, cancellationToken);
    }

    public MonUploadConfigResponse UploadConfig(MonUploadConfigRequest request, IMonProgressReporter reporter) {
      return DoRequest<MonUploadConfigResponse>(request, "uploadconfig");
    }

    public async Task<MonUploadConfigResponse> UploadConfigAsync(MonUploadConfigRequest request, IMonProgressReporter reporter, CancellationToken cancellationToken) {
      IMonHttpProgressReporter httpReporter = reporter as IMonHttpProgressReporter;
      return await DoRequestAsync<MonUploadConfigResponse>(request, "uploadconfig", httpReporter, cancellationToken);
    }

    public void Restart(IMonProgressReporter reporter) {
      DoRequest<MonActionResponse>(null, "restart");
    }

    public async Task RestartAsync(IMonProgressReporter reporter, CancellationToken cancellationToken) {
      // Restart sends no body; progress reaches the reporter only if it implements
      // IMonHttpProgressReporter.
      IMonHttpProgressReporter httpReporter = reporter as IMonHttpProgressReporter;
      await DoRequestAsync<MonActionResponse>(null, "restart", httpReporter, cancellationToken);
    }

  }
}
