/*
 * Base for translators that send OnlineMessages over a CommConnection and route each response back
 * to the right callbacks. Every asynchronous send registers a CallbackData under a fresh numeric
 * token, in a dictionary guarded by a lock on itself. The comm hands that token back with the
 * response, and the matching handler removes the entry and invokes the callbacks.
 * SendHandleMessage lets the translator turn the response into a result, which is then passed to
 * the client. SendMessage instead hands the client callback to the translator. When the connection
 * is invalid, the failure is delivered asynchronously and the connection is flagged as being in
 * error.
 */
namespace BRIROTO.DataModel.UseComm
{
    using System;
	using System.Collections.Generic;
	using System.Threading;
	using BRIROTO.BasicObjects;
	using BRIROTO.Comm;
    using ElnoVan;
    using My.Resources;

	public abstract class CommTranslator : Translator
	{
		/// <summary>
		/// Shared with the response handlers, which may run on other threads. Each entry is removed
		/// exactly when its response is handled.
		/// </summary>
		private Dictionary<LongClass,CallbackData> m_callbackDictionary = new Dictionary<LongClass,CallbackData>();
		/// <summary>
		/// Incremented atomically, so the first token is 1 and concurrent sends never share a
		/// token.
		/// </summary>
		private long m_nextToken;

		protected CommTranslator() : base()
		{
		}

		/// <summary>
		/// Null when the base connection is not a CommConnection.
		/// </summary>
		private CommConnection Comm { get { return base.Connection as CommConnection; } }

		protected void SendHandleMessage<TData>(object clientToken, object translatorToken,
			Response<TData> clientCallback,
			Func<OnlineResponseMessage,object,object,ResponseMessage<TData>> translatorInterpreter,
			OnlineMessage translatorMessage)
		{
			if ( translatorInterpreter == null || clientCallback == null )
			{
				throw new ArgumentNullException();
			}
			// The token is registered before the validity check so that the failure path below,
			// which also goes through HandleMessageCallback, finds its entry.
			LongClass newToken = new LongClass(Interlocked.Increment(ref m_nextToken));

			lock(m_callbackDictionary)
			{
				m_callbackDictionary[newToken] = new CallbackData(clientToken,clientCallback,translatorToken,translatorInterpreter);
			}
			if ( Translator.IsValidConnection(base.Connection) == false )
			{
				OnlineResponse callback = HandleMessageCallback<TData>;
				callback.BeginInvoke(new OnlineResponseMessage()
				{
					UserToken = newToken,
					OriginalMessage = translatorMessage,
					SendTimeStamp = DateTime.UtcNow,
					ResponseData = null,
					ResultInfo = new ResultInfo(new ResultInfoErrorText(string.Empty,
					string.Format(Resources.CommNeedVerify, base.Connection.ConnectionPath))),
				}, null, null);
			    
				Translator.SetConnectionError(base.Connection);
				return;
			}
			this.Comm.SendMessage(translatorMessage, newToken, HandleMessageCallback<TData>);
		}

		/// <summary>
		/// A token missing from the dictionary makes the indexer throw KeyNotFoundException.
		/// UserToken is cleared before the translator sees the message, and the translator's result
		/// goes straight to the client callback.
		/// </summary>
		private void HandleMessageCallback<TData>(OnlineResponseMessage message)
		{
			CallbackData data;
			lock ( m_callbackDictionary )
			{
				data = m_callbackDictionary[message.UserToken as LongClass];
				m_callbackDictionary.Remove(message.UserToken as LongClass);
			}
			message.UserToken = null;
			Func<OnlineResponseMessage,object,object,ResponseMessage<TData>> translatorCallback = data.TranslatorCallback as Func<OnlineResponseMessage,object,object,ResponseMessage<TData>>;
			ResponseMessage<TData> translatedMessage = translatorCallback(message,data.ClientToken,data.TranslatorToken);
			Response<TData> clientCallback = data.ClientCallback as Response<TData>;
			clientCallback(translatedMessage);
		}

		/// <summary>
		/// Unlike SendHandleMessage, the validity check comes before registration. On failure the
		/// translator callback receives translatorToken directly as UserToken, and nothing is added
		/// to the dictionary.
		/// </summary>
		protected void SendMessage<TData>(object clientToken, object translatorToken,
			Response<TData> clientCallback,
			Action<OnlineResponseMessage,object,Response<TData>> translatorCallback,
			OnlineMessage translatorMessage)
		{
			if ( translatorCallback == null )
			{
				throw new ArgumentNullException();
			}
			if ( Translator.IsValidConnection(base.Connection) == false )
			{
				translatorCallback.BeginInvoke(new OnlineResponseMessage()
				{
					UserToken = translatorToken,
					OriginalMessage = translatorMessage,
					SendTimeStamp = DateTime.UtcNow,
					ResponseData = null,
					ResultInfo = new ResultInfo(new ResultInfoErrorText(string.Empty,
						string.Format(Resources.CommNeedVerify, base.Connection.ConnectionPath)))
				}, clientToken, clientCallback, null, null);
				Translator.SetConnectionError(base.Connection);
				return;
			}

			LongClass newToken = new LongClass(Interlocked.Increment(ref m_nextToken));
			lock(m_callbackDictionary)
			{
				m_callbackDictionary[newToken] = new CallbackData(clientToken,clientCallback,translatorToken,translatorCallback);
			}
			this.Comm.SendMessage(translatorMessage, newToken, HandleCallback<TData>);
		}

		protected OnlineResponseMessage SendSynchronous(OnlineMessage message)
		{
			if ( Translator.IsValidConnection(base.Connection) == false )
			{
				Translator.SetConnectionError(base.Connection);
				return new OnlineResponseMessage()
				{
					UserToken = null,
					OriginalMessage = message,
					SendTimeStamp = DateTime.UtcNow,
					ResponseData = null,
					ResultInfo = new ResultInfo(new ResultInfoErrorText(string.Empty,
						string.Format(Resources.CommNeedVerify, base.Connection.ConnectionPath))),
				};
			}
			return this.Comm.SendSynchronous(message);
		}

		private void HandleCallback<TData>(OnlineResponseMessage message)
		{
			CallbackData data;
			lock ( m_callbackDictionary )
			{
				data = m_callbackDictionary[message.UserToken as LongClass];
				m_callbackDictionary.Remove(message.UserToken as LongClass);
			}
			// Swapping in translatorToken means the translator sees the same UserToken on a normal
			// response as on the invalid-connection path.
			message.UserToken = data.TranslatorToken;
            var translatorCallback = data.TranslatorCallback as Action<OnlineResponseMessage, object, Response<TData>>;
			var clientCallback = data.ClientCallback as Response<TData>;
			translatorCallback(message, data.ClientToken, clientCallback);
		}

		/// <summary>
		/// A reference wrapper, so that a long can travel in the object-typed UserToken and still
		/// match in the dictionary by value.
		/// </summary>
		private class LongClass
		{
			public LongClass(long value)
			{
				this.value = value;
			}
			public readonly long value;
			public override int GetHashCode()
			{
				return value.GetHashCode();
			}
			public override bool Equals(object obj)
			{
				return value == (obj as LongClass).value;
			}
		}
		/// <summary>
		/// Callbacks are stored as an untyped Delegate. Each handler casts them back using its own
		/// TData, which is the same TData the send method registered with.
		/// </summary>
		private class CallbackData
		{
			public CallbackData(object clientToken, Delegate clientCallback, object translatorToken, Delegate translatorCallback)
			{
				this.ClientToken = clientToken;
				this.ClientCallback = clientCallback;
				this.TranslatorToken = translatorToken;
				this.TranslatorCallback = translatorCallback;
			}
			public object ClientToken;
			public Delegate ClientCallback;
			public object TranslatorToken;
			public Delegate TranslatorCallback;
		}
	}
}
