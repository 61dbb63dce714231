/*
 * Describes a received-item payload whose item object carries a type, definition id, pattern and
 * amount. ItemId holds the identifying triple and compares by it. ItemReceivedDataT inherits that
 * equality, so two received items with the same triple but different amounts are equal.
 */
using System;
using Newtonsoft.Json;

namespace Services.Network
{
	public class ItemReceivedResponse
	{
		[JsonProperty("item")] public ItemReceivedDataT ItemReceivedData;

		public class ItemReceivedDataT : ItemId
		{
			[JsonProperty("amount")] public int Amount;

			public ItemReceivedDataT(StuffObtainigService.ItemType itemType, string itemDefId, string pattern, int amount)
				: base(itemType, itemDefId, pattern)
			{
				Amount = amount;
			}
		}

		public class ItemId
		{
			[JsonProperty("type")] public readonly StuffObtainigService.ItemType ItemType;
			[JsonProperty("item_id")] public readonly string ItemDefId;
			[JsonProperty("pattern_id")] public readonly string Pattern;

			public ItemId(StuffObtainigService.ItemType itemType, string itemDefId, string pattern)
			{
				ItemType = itemType;
				ItemDefId = itemDefId;
				Pattern = pattern;
			}

			public override bool Equals(object obj)
			{
				// The type pattern returns false for null and for non-ItemId objects, while
				// subclasses of ItemId pass.
				if(!(obj is ItemId other)) return false;
				return other.ItemDefId == ItemDefId && other.Pattern == Pattern && other.ItemType == ItemType;
			}

			/// <summary>
			/// Summing the three hashes keeps equal items on equal hashes; a null ItemDefId or
			/// Pattern contributes zero to the sum.
			/// </summary>
			public override int GetHashCode()
			{
				try
				{
					int hash = 1;
					hash += ItemType.GetHashCode();
					hash += ItemDefId?.GetHashCode() ?? 0;
					hash += Pattern?.GetHashCode() ?? 0;
					return hash;
				}
				catch(Exception e)
				{
					// Writes the exception to the console, then rethrows it unchanged.
					Console.WriteLine(e);
					throw;
				}
			}
		}
	}
}
