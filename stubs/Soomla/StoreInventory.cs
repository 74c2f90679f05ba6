// Store plug-in stand-in (Soomla Store): virtual item balances kept in a local JSON file, and billing that answers unpaid unless a test marked the item paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Soomla.Store
{
	/// <summary>
	/// Balances live in store_inventory.json under the persistent data folder: read on every
	/// call, so a changed folder or an edited file is seen at once, and written on each change.
	/// Payments and owned purchases are kept in memory only.
	/// </summary>
	public static class StoreInventory
	{
		private static readonly HashSet<string> paid = new HashSet<string>();
		private static readonly HashSet<string> owned = new HashSet<string>();

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "store_inventory.json"); } }

		private static Dictionary<string, int> Load()
		{
			string path = FilePath;
			Dictionary<string, int> balances = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(path)) : null;
			return balances ?? new Dictionary<string, int>();
		}

		private static void Save(Dictionary<string, int> balances)
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(balances));
		}

		private static int Balance(Dictionary<string, int> balances, string itemId)
		{
			int balance;
			return balances.TryGetValue(itemId, out balance) ? balance : 0;
		}

		private static void Change(string itemId, int amount)
		{
			Dictionary<string, int> balances = Load();
			balances[itemId] = Math.Max(0, Balance(balances, itemId) + amount);
			Save(balances);
		}

		/// <summary>
		/// 0 for an item never given.
		/// </summary>
		public static int GetItemBalance(string itemId)
		{
			return Balance(Load(), itemId);
		}

		/// <summary>
		/// A balance never goes below 0.
		/// </summary>
		public static void GiveItem(string itemId, int amount)
		{
			Change(itemId, amount);
		}

		public static void TakeItem(string itemId, int amount)
		{
			Change(itemId, -amount);
		}

		/// <summary>
		/// A real-money purchase: unpaid, it fails and changes nothing; paid, it is recorded as
		/// owned and succeeds, and the caller grants what was bought.
		/// </summary>
		public static bool BuyItem(string itemId)
		{
			if (!paid.Contains(itemId)) return false;
			owned.Add(itemId);
			return true;
		}

		/// <summary>
		/// For tests: purchases of the item are paid from now until ForgetPayments.
		/// </summary>
		public static void MarkPaid(string itemId)
		{
			paid.Add(itemId);
		}

		/// <summary>
		/// Raises each owned item's balance to at least 1; unpaid, nothing is owned.
		/// </summary>
		public static void RestoreTransactions()
		{
			Dictionary<string, int> balances = Load();
			foreach (string itemId in owned)
				if (Balance(balances, itemId) < 1) balances[itemId] = 1;
			Save(balances);
		}

		/// <summary>
		/// For tests: forgets the payments and the owned purchases.
		/// </summary>
		public static void ForgetPayments()
		{
			paid.Clear();
			owned.Clear();
		}
	}
}
