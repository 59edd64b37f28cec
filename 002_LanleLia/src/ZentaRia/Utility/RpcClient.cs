using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UniversalLib;
using UniversalLib.Messages;

namespace ZentaRia.Utility
{
	/// <summary>
	/// Client of the game's server. The calls added during a frame go out together as one
	/// <see cref="RpcMessage"/> in an HTTP POST on the next <see cref="FlushRpcBuffer"/>; the reply is
	/// awaited off the main thread, and the callbacks run on the main thread during a later flush.
	/// Calls flagged important are kept in <see cref="EncryptedPlayerPrefs"/> until the server has
	/// answered them, and are sent again after a failure or on the next start.
	/// </summary>
	public class RpcClient
	{
		/// <summary>
		/// Seconds after a failed send before the kept important calls are sent again.
		/// </summary>
		private const float RetryInterval = 5f;

		private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		private static readonly BinarySerializer _serializer = new BinarySerializer();

		private readonly string _serverUrl;
		private readonly string _rpcCallsKey;
		private readonly List<RpcCall> _importantCalls;
		/// <summary>
		/// Ids of the calls waiting in the buffer or sent and not yet answered.
		/// </summary>
		private readonly HashSet<string> _queuedIds = new HashSet<string>();
		private readonly List<PendingCall> _buffer = new List<PendingCall>();
		private readonly List<Batch> _batches = new List<Batch>();
		private float _retryTime;

		public RpcClient(string serverUrl, string rpcCallsKey)
		{
			_serverUrl = serverUrl;
			_rpcCallsKey = rpcCallsKey;
			var saved = EncryptedPlayerPrefs.GetObject<string>(rpcCallsKey, null);
			_importantCalls = saved == null
				? new List<RpcCall>()
				: _serializer.DeserializeBytes<List<RpcCall>>(Convert.FromBase64String(saved));
		}

		/// <summary>
		/// Queues a call for the next flush. The callback gets (true, result) once the server has
		/// answered the call, or (false, null) when it could not be reached. An important call is
		/// kept until answered. With ignoreConnectionProblems a failure is not reported in the log
		/// (the caller handles it).
		/// </summary>
		public void AddRpcCall(string functionName, bool important, object[] args, Action<bool, object> callback = null, bool ignoreConnectionProblems = false)
		{
			var call = new RpcCall(functionName, null, args);
			if (important)
			{
				_importantCalls.Add(call);
				SaveImportantCalls();
			}

			_queuedIds.Add(call.ID);
			_buffer.Add(new PendingCall { Call = call, Callback = callback, IgnoreConnectionProblems = ignoreConnectionProblems });
		}

		/// <summary>
		/// Called every frame: runs the callbacks of the replies that have arrived, then sends the
		/// buffered calls, with the kept important calls that are not on their way already.
		/// </summary>
		public void FlushRpcBuffer()
		{
			foreach (var batch in _batches.Where(b => b.Reply.IsCompleted).ToList())
			{
				_batches.Remove(batch);
				Complete(batch);
			}

			if (Time.realtimeSinceStartup >= _retryTime)
			{
				foreach (var call in _importantCalls.Where(c => _queuedIds.Add(c.ID)))
					_buffer.Add(new PendingCall { Call = call });
			}

			if (_buffer.Count == 0)
				return;

			var message = new RpcMessage
			{
				DeviceId = SystemInfo.deviceUniqueIdentifier,
				BundleVersion = AppVersionProfile.Profile.BundleVersion,
				DevicePlatform = AppVersionProfile.Platform,
				CurrentTimeUtc = DateTime.UtcNow,
				CurrentLocalTime = DateTime.Now,
				RpcCalls = _buffer.Select(c => c.Call).ToList()
			};
			var body = AesEncryptor.EncryptBytes(Utils.CompressGzip(_serializer.SerializeToBytes(message)), RpcMessage.EncryptionKey);
			_batches.Add(new Batch { Calls = _buffer.ToList(), Reply = Task.Run(() => PostAsync(body)) });
			_buffer.Clear();
		}

		private async Task<byte[]> PostAsync(byte[] body)
		{
			using (var response = await _httpClient.PostAsync(_serverUrl, new ByteArrayContent(body)))
			{
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsByteArrayAsync();
			}
		}

		/// <summary>
		/// Matches the reply's responses to the batch's calls by call id and runs the callbacks.
		/// </summary>
		private void Complete(Batch batch)
		{
			var results = new Dictionary<string, RpcArgument>();
			var error = batch.Reply.Exception?.GetBaseException().Message;
			if (error == null)
			{
				try
				{
					var reply = _serializer.DeserializeBytes<RpcMessage>(Utils.DecompressGzip(AesEncryptor.DecryptBytes(batch.Reply.Result, RpcMessage.EncryptionKey)));
					foreach (var response in reply.RpcResponses)
						results[response.CallID] = response.Result;
				}
				catch (Exception e)
				{
					error = e.Message;
				}
			}

			if (error != null && batch.Calls.Any(c => !c.IgnoreConnectionProblems))
				Debug.LogWarning("RpcClient: no answer from " + _serverUrl + ": " + error);

			var answeredImportant = false;
			foreach (var pending in batch.Calls)
			{
				_queuedIds.Remove(pending.Call.ID);
				RpcArgument result;
				var delivered = results.TryGetValue(pending.Call.ID, out result);
				if (delivered)
					answeredImportant |= _importantCalls.Remove(pending.Call);
				else
					_retryTime = Time.realtimeSinceStartup + RetryInterval;

				try
				{
					pending.Callback?.Invoke(delivered, delivered ? result?.Arg : null);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}

			if (answeredImportant)
				SaveImportantCalls();
		}

		private void SaveImportantCalls()
		{
			if (_importantCalls.Count == 0)
				EncryptedPlayerPrefs.DeleteKey(_rpcCallsKey);
			else
				EncryptedPlayerPrefs.SetObject(_rpcCallsKey, Convert.ToBase64String(_serializer.SerializeToBytes(_importantCalls)));
		}

		/// <summary>
		/// A call with what to do when its answer comes.
		/// </summary>
		private class PendingCall
		{
			public RpcCall Call;
			public Action<bool, object> Callback;
			public bool IgnoreConnectionProblems;
		}

		/// <summary>
		/// The calls sent in one message and the task awaiting the server's reply.
		/// </summary>
		private class Batch
		{
			public List<PendingCall> Calls;
			public Task<byte[]> Reply;
		}
	}
}
