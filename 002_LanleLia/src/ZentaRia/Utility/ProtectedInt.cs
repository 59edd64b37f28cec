using System;

namespace ZentaRia.Utility
{
	/// <summary>
	/// An int that is never held in memory as it is: the number is XOR-ed with a random key chosen
	/// for each value, so memory scanners cannot find it. The default value (key 0, value 0) reads 0.
	/// </summary>
	public struct ProtectedInt : IEquatable<ProtectedInt>
	{
		private readonly int _key;
		private readonly int _obscuredValue;

		public ProtectedInt(int value)
		{
			_key = System.Random.Shared.Next(1, int.MaxValue);
			_obscuredValue = value ^ _key;
		}

		private int Value
		{
			get { return _obscuredValue ^ _key; }
		}

		public static implicit operator ProtectedInt(int value)
		{
			return new ProtectedInt(value);
		}

		public static implicit operator int(ProtectedInt value)
		{
			return value.Value;
		}

		/// <summary>
		/// Keeps the sum protected, and lets `cond ? a + 1 : a` have one type.
		/// </summary>
		public static ProtectedInt operator +(ProtectedInt a, ProtectedInt b)
		{
			return new ProtectedInt(a.Value + b.Value);
		}

		/// <summary>
		/// Values are equal when their numbers are, whatever their keys.
		/// </summary>
		public bool Equals(ProtectedInt other)
		{
			return Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return obj is ProtectedInt other && Equals(other);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString();
		}

		public string ToString(string format)
		{
			return Value.ToString(format);
		}
	}
}
