/*
 * Turns a list of game actions into bytes and back. Each record is an int32 type tag followed by
 * that action's own fields, and there is no header or count, so reading runs until the stream
 * ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LanleLia.Core
{
	public static class GameActionSerializer
	{
		public static List<GameAction> Deserialize(byte[] data)
		{
			using (var stream = new MemoryStream(data, false))
			using (var reader = new BinaryReader(stream, Encoding.UTF8))
			{
				var result = new List<GameAction>();
				// A record cut short at the end makes BinaryReader throw EndOfStreamException; it
				// is not skipped.
				while (reader.BaseStream.Position != reader.BaseStream.Length)
				{
					GameAction newAction;
					var actionType = (GameAction.Type)reader.ReadInt32();
					switch (actionType)
					{
						case GameAction.Type.SaveMeAction:
							newAction = new SaveMeAction();
							break;

						case GameAction.Type.NextRoundAction:
							newAction = new NextRoundAction();
							break;

						case GameAction.Type.TryActAction:
							newAction = new TryActAction();
							break;
						
						case GameAction.Type.UpdateAction:
							newAction = new UpdateAction();
							break;
						
						case GameAction.Type.GenerateTableAction:
							newAction = new GenerateTableAction();
							break;
						
						// CreateAction and any unrecognised tag stop deserialization with an
						// exception.
						default:
							throw new System.Exception("Unknown action type");
					}

					newAction.ReadFrom(reader);
					result.Add(newAction);
				}

				return result;
			}
		}

		public static byte[] Serialize(IEnumerable<GameAction> actions)
		{
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream, Encoding.UTF8))
			{
				foreach (var action in actions)
				{
					writer.Write((int)action.ActionType);
					action.WriteTo(writer);
				}

				// Pushes the writer's buffered bytes into the stream before ToArray copies it.
				writer.Flush();
				stream.Flush();
				return stream.ToArray();
			}
		}
	}
}
