/*
 * Sends feedback email over SMTP and reports the outcome through a promise resolved on Unity's
 * main thread. The completion handler only queues the promise and any error under a lock. A
 * coroutine on a MailSender component drains that queue every half second, so promises stay
 * pending unless such a component is running. Addresses and password are stored as hex strings
 * XORed with a one-byte key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using RSG;
using UnityEngine;

namespace ZentaRia.Utility
{
	class MailSender : MonoBehaviour
	{
		/// <summary>
		/// Completed sends waiting to be resolved, pairing each promise with its error, or null on
		/// success. Every access takes a lock because completion can arrive off the main thread.
		/// </summary>
		private static readonly List<KeyValuePair<Promise<bool>, Exception>> _callbacks =
			new List<KeyValuePair<Promise<bool>, Exception>>();

		private void Start()
		{
			StartCoroutine(CheckCallbacksCoroutine());
		}
		
		public static IPromise<bool> SendEmail(string subject, string body, string fromName)
		{
			Promise<bool> ret = new Promise<bool>();

			try
			{
				const byte KEY     = 0x74;

				MailAddress from    = new MailAddress(XOR("ENCODED_FEEDBACK_ADDRESS", KEY), fromName);
				MailAddress to      = new MailAddress(XOR("ENCODED_FEEDBACK_ADDRESS", KEY), "Feedback");
				SmtpClient  smtp    = new SmtpClient {
					Host                  = "smtp.gmail.com",
					Port                  = 587,
					EnableSsl             = true,
					DeliveryMethod        = SmtpDeliveryMethod.Network,
					UseDefaultCredentials = false,
					Credentials           = new FixedCredentialByHost(new NetworkCredential(from.Address, XOR("ENCODED_SMTP_PASSWORD", KEY)))
				};

				ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

				MailMessage email = new MailMessage(from, to)
				{
					Subject = subject,
					Body    = body
				};

				smtp.SendCompleted += SmtpOnSendCompleted;
				// Subscribed after the handler above, so the promise is queued before the message
				// and client are disposed.
				smtp.SendCompleted += (s, e) => { email.Dispose(); smtp.Dispose(); };
				// The promise travels as the user state and comes back in
				// AsyncCompletedEventArgs.UserState.
				smtp.SendAsync(email, ret);
			}
			catch (Exception ex)
			{
				Debug.Log(ex);
				// Setup failures resolve the promise false at once, without waiting for the
				// coroutine.
				ret.Resolve(false);
			}
			return ret;
		}

		private IEnumerator CheckCallbacksCoroutine()
		{
			WaitForSeconds wait = new WaitForSeconds(0.5f);
			for(;;)
			{
				CheckCallbacks();
				yield return wait;
			}
		}

		static void CheckCallbacks()
		{
			lock (_callbacks)
			{
				foreach (KeyValuePair<Promise<bool>, Exception> pair in _callbacks)
				{
					Exception e = pair.Value;
					pair.Key.Resolve(e == null);

					if (e != null) Debug.LogError(e);
					else Debug.Log("Mail sent successfully");
				}
				_callbacks.Clear();
			}
		}
		
		static void SmtpOnSendCompleted(object sender, AsyncCompletedEventArgs asyncCompletedEventArgs)
		{
			Promise<bool> promise = (Promise<bool>)asyncCompletedEventArgs.UserState;
			lock (_callbacks)
				_callbacks.Add(new KeyValuePair<Promise<bool>, Exception>(promise, asyncCompletedEventArgs.Error));
		}

		/// <summary>
		/// Converts hex to bytes, XORs each byte with the key, then widens each byte to a char.
		/// </summary>
		static string XOR(string hex, byte key)
		{
			byte[] data = FromHex(hex);
			XOR(data, key);
			return new string(data.Select(b => (char)b).ToArray());
		}

		static byte[] FromHex(string hex)
		{
			// Two hex digits make one byte, so an odd trailing digit is ignored.
			byte[] raw = new byte[hex.Length / 2];
			for (int i = 0; i < raw.Length; i++)
				raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			return raw;
		}

		static void XOR(byte[] arr, byte b)
		{
			for (int i = 0; i < arr.Length; i++)
				arr[i] ^= b;
		}
		
		class FixedCredentialByHost : ICredentialsByHost
		{
			private readonly NetworkCredential _credential;

			public FixedCredentialByHost(NetworkCredential credential)
			{
				_credential = credential;
			}
			
			public NetworkCredential GetCredential(string host, int port, string authType)
			{
				return _credential;
			}
		}
	}
}
