/*
 * Accepts scripts from any thread and feeds them one at a time to RunLoop, which owns a pipe named
 * by the session Guid, writes each request and completes its task with the reply. Callers and
 * RunLoop meet through requestQueue, guarded by its lock, and through requestAvailable, a
 * completion source that is swapped each time a request is queued so the waiting loop wakes. Close
 * ends the loop, which then sends an exit script; Fail marks the session closed and fails every
 * waiting request.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace Evlavel
{
	public class AppClientRunSession
	{
		/// <summary>
		/// Completed to wake GetNextRequest and replaced on every enqueue, so each instance wakes
		/// the loop at most once.
		/// </summary>
		private TaskCompletionSource<object> requestAvailable = new TaskCompletionSource<object>();
		private readonly Queue<RequestInfo> requestQueue = new Queue<RequestInfo>();
		private RequestInfo sending;
		private Exception failure;

		public bool IsOpen { get; private set; } = true;

		public AppClientRunSession(Guid id)
		{
			Id = id;
		}

		public Guid Id { get; }

		internal async Task RunLoop()
		{
			using (var pipeClient = new NamedPipeClientStream(
					".",
					this.Id.ToString(),
					PipeDirection.InOut,
					PipeOptions.WriteThrough))
			{
				pipeClient.Connect(10000);
				while (IsOpen)
				{
					var request = sending = await GetNextRequest();
					if (!IsOpen) break;
					var jsonReq = AppClient.Serialize(request.Request);
					AppClient.WriteToPipe(pipeClient, jsonReq);
					var response = AppClient.Deserialize<PipeResponse>(pipeClient);
					// Completed on a pool thread so that the caller's continuations do not run
					// inline on the loop and delay the next send.
					Task.Run(() => request.Response.SetResult(response));
				}
				// After Close, a fixed exit script is written and its reply read before the pipe
				// is disposed.
				AppClient.WriteToPipe(pipeClient, "{\"script\": \"exit\"}");
				AppClient.Deserialize<PipeResponse>(pipeClient);
			}
		}

		public async Task<object> ExecuteAsync(string script)
		{
			var response = await GetResponseAsync(new PipeRequest { Script = script });
			return response.Value;
		}

		private Task<PipeResponse> GetResponseAsync(PipeRequest request)
		{
			var requestInfo = new RequestInfo { Request = request };
			TaskCompletionSource<object> available = null;
			// The failure check and the enqueue share a lock with Fail, so a request enqueued here
			// is either rejected now or later drained and failed by Fail.
			lock (requestQueue)
			{
				if (failure != null)
					return Task.FromException<PipeResponse>(failure);
				requestQueue.Enqueue(requestInfo);
				available = requestAvailable;
				requestAvailable = new TaskCompletionSource<object>();
			}
			// Completed outside the lock, so GetNextRequest can resume without contending for it.
			available?.TrySetResult(null);
			return requestInfo.Response.Task;
		}

		private async Task<RequestInfo> GetNextRequest()
		{
			do
			{
				Task available = null;
				lock (requestQueue)
				{
					if (requestQueue.Count > 0)
						return requestQueue.Dequeue();
					available = requestAvailable.Task;
				}
				// Close completes the current requestAvailable, so this await returns and the
				// IsOpen check ends the wait with null; RunLoop's own IsOpen check then stops the
				// loop.
				await available;
			} while (IsOpen);
			return null;
		}

		public void Close()
		{
			IsOpen = false;
			requestAvailable.TrySetResult(null);
		}

		/// <summary>
		/// Called when RunLoop fails: the request being sent, those queued and those made later
		/// fail with its exception.
		/// </summary>
		internal void Fail(Exception error)
		{
			lock (requestQueue)
			{
				failure = error;
				IsOpen = false;
				sending?.Response.TrySetException(error);
				while (requestQueue.Count > 0)
					requestQueue.Dequeue().Response.TrySetException(error);
			}
		}

		private class RequestInfo
		{
			public PipeRequest Request { get; set; }
			public TaskCompletionSource<PipeResponse> Response { get; } = new TaskCompletionSource<PipeResponse>();
		}
	}
}
