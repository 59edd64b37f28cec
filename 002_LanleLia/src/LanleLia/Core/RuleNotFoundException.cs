/*
 * Exception that carries, beside its message, the object that was not found, exposed through
 * NotFoundObject.
 */
using System;
using System.Runtime.Serialization;

namespace LanleLia.Core
{
	[Serializable]
	public class RuleNotFoundException : ApplicationException
	{
		public RuleNotFoundException(string message, object obj) : base(message)
		{
			_notFoundObject = obj;
		}

		public RuleNotFoundException(string message, object obj, Exception inner) : base(message, inner)
		{
			_notFoundObject = obj;
		}

		/// <summary>
		/// Restores only the base exception data; NotFoundObject is null after deserialization.
		/// </summary>
		protected RuleNotFoundException
			(
			SerializationInfo info,
			StreamingContext context) : base(info, context)
		{
		}

		private object _notFoundObject;

		public object NotFoundObject
		{
			get
			{
				return _notFoundObject;
			}
			set
			{
				_notFoundObject = value;
			}
		}
	}
}
