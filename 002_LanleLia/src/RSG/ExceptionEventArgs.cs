using System;

namespace RSG
{
	/// <summary>
	/// Arguments for events raised because of an exception
	/// </summary>
	public class ExceptionEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor for exception events
		/// </summary>
		/// <param name="exception">Exception causing the event, ideally at least</param>
		internal ExceptionEventArgs(Exception exception)
		{
			// The setter is private, so handlers cannot swap the exception.
			this.Exception = exception;
		}

		/// <summary>
		/// Access to the underlying exception that caused the event to be called
		/// </summary>
		public Exception Exception { get; private set; }
	}
}
