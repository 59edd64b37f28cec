/*
 * Records calls on Game as serializable actions. Each subclass holds one call's arguments and
 * writes and reads them in a fixed order with BinaryWriter and BinaryReader. The Type tag tells
 * the reader which subclass to build.
 */
using System;
using System.IO;

namespace LanleLia.Core
{
	public abstract class GameAction
	{
		/// <summary>
		/// Values are stored as int32 tags, so their order is part of the stored format, and
		/// reordering them would misread existing data.
		/// </summary>
		public enum Type
		{
			CreateAction,
			TryActAction,
			UpdateAction,
			SaveMeAction,
			NextRoundAction,
			GenerateTableAction
		}

		public abstract Type ActionType { get; }

		public abstract void WriteTo(BinaryWriter writer);

		public abstract void ReadFrom(BinaryReader reader);
	}
	
	public class TryActAction : GameAction
	{
		public PlayerAction Action;
		public int CardX;
		public int CardY;

		public override Type ActionType
		{
			get { return Type.TryActAction; }
		}

		/// <summary>
		/// The order here must match ReadFrom exactly; the enum is stored as its int value.
		/// </summary>
		public override void WriteTo(BinaryWriter writer)
		{
			writer.Write((int)Action);
			writer.Write(CardX);
			writer.Write(CardY);
		}

		public override void ReadFrom(BinaryReader reader)
		{
			Action = (PlayerAction)reader.ReadInt32();
			CardX = reader.ReadInt32();
			CardY = reader.ReadInt32();
		}

		public override string ToString()
		{
			return string.Format("{{ TryActAction: Action = {0}, CardX = {1}, CardY = {2} }}", Action, CardX, CardY);
		}
	}
	
	public class UpdateAction : GameAction
	{
		public float DeltaTime;

		public override Type ActionType
		{
			get { return Type.UpdateAction; }
		}

		public override void WriteTo(BinaryWriter writer)
		{
			writer.Write(DeltaTime);
		}

		public override void ReadFrom(BinaryReader reader)
		{
			DeltaTime = reader.ReadSingle();
		}

		public override string ToString()
		{
			return string.Format("{{ UpdateAction: DeltaTime = {0:0.000} }}", DeltaTime);
		}
	}

	/// <summary>
	/// SaveMe takes no arguments, so only the type tag is stored.
	/// </summary>
	public class SaveMeAction : GameAction
	{
		public override Type ActionType
		{
			get { return Type.SaveMeAction; }
		}

		public override void WriteTo(BinaryWriter writer)
		{
		}

		public override void ReadFrom(BinaryReader reader)
		{
		}
		
		public override string ToString()
		{
			return string.Format("{{ SaveMeAction }}");
		}
	}

	public class NextRoundAction : GameAction
	{
		/// <summary>
		/// These mirror NextRound's ref indices; recording the values it wrote back reproduces the
		/// same round.
		/// </summary>
		public int RoundIndex;
		public int RuleIndex;
		public int DescriptionIndex;
		/// <summary>
		/// Only this index defaults to -1, a random draw; the other three default to 0, which
		/// selects index 0 rather than a random choice.
		/// </summary>
		public int RandomRoundIndex = -1;

		public override Type ActionType
		{
			get { return Type.NextRoundAction; }
		}

		public override void WriteTo(BinaryWriter writer)
		{
			writer.Write(RoundIndex);
			writer.Write(RuleIndex);
			writer.Write(DescriptionIndex);
			writer.Write(RandomRoundIndex);
		}

		public override void ReadFrom(BinaryReader reader)
		{
			RoundIndex = reader.ReadInt32();
			RuleIndex = reader.ReadInt32();
			DescriptionIndex = reader.ReadInt32();
			RandomRoundIndex = reader.ReadInt32();
		}
		
		public override string ToString()
		{
			return string.Format("{{ NextRoundAction: RoundIndex = {0}, RuleIndex = {1}, DescriptionIndex = {2}, RandomRoundIndex = {3} }}",
				RoundIndex, RuleIndex, DescriptionIndex, RandomRoundIndex);
		}
	}

	public class GenerateTableAction : GameAction
	{
		public int TableSeed = -1;

		public override Type ActionType
		{
			get { return Type.GenerateTableAction; }
		}

		public override void WriteTo(BinaryWriter writer)
		{
			writer.Write(TableSeed);
		}

		public override void ReadFrom(BinaryReader reader)
		{
			TableSeed = reader.ReadInt32();
		}
		
		public override string ToString()
		{
			return string.Format("{{ GenerateTableAction: TableSeed = {0} }}", TableSeed);
		}
	}
}
