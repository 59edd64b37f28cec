using System;

namespace ZentaRia.Utility
{
	/// <summary>
	/// A float that is never held in memory as it is: the bits of the number are XOR-ed with a random
	/// key chosen for each value. The default value (key 0, bits 0) reads 0.
	/// </summary>
	public struct ProtectedFloat : IEquatable<ProtectedFloat>
	{
		private readonly int _key;
		private readonly int _obscuredBits;

		public ProtectedFloat(float value)
		{
			_key = System.Random.Shared.Next(1, int.MaxValue);
			_obscuredBits = BitConverter.SingleToInt32Bits(value) ^ _key;
		}

		private float Value
		{
			get { return BitConverter.Int32BitsToSingle(_obscuredBits ^ _key); }
		}

		public static implicit operator ProtectedFloat(float value)
		{
			return new ProtectedFloat(value);
		}

		public static implicit operator float(ProtectedFloat value)
		{
			return value.Value;
		}

		/// <summary>
		/// Values are equal when their numbers are, whatever their keys.
		/// </summary>
		public bool Equals(ProtectedFloat other)
		{
			return Value.Equals(other.Value);
		}

		public override bool Equals(object obj)
		{
			return obj is ProtectedFloat other && Equals(other);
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
