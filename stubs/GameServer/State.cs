// Stand-in for the game's server: its lasting state. Each account (keyed by the client's anonymous identifier) is one
// file accounts/<escaped id>.json {Id, Documents:{<name>:{DataStructureVersion, Document}}}; the network-id map is
// networks.json {"<Network>/<NetworkUserIdentifier>":{Account, DisplayName, NetworkImageUrl}}. Files are rewritten
// whole (through a temporary file) at each change. Callers hold the server's lock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class State
	{
		private readonly string m_AccountsDir;
		private readonly string m_NetworksFile;
		private readonly Dictionary<string, JsonObject> m_Accounts = new Dictionary<string, JsonObject>();
		private readonly JsonObject m_Networks;

		public State(string dir)
		{
			m_AccountsDir = Path.Combine(dir, "accounts");
			m_NetworksFile = Path.Combine(dir, "networks.json");
			Directory.CreateDirectory(m_AccountsDir);
			m_Networks = File.Exists(m_NetworksFile) ? (JsonObject)JsonNode.Parse(File.ReadAllText(m_NetworksFile)) : new JsonObject();
		}

		/// <summary>
		/// The stored entry {DataStructureVersion, Document} of an account's document, or null.
		/// </summary>
		public JsonObject FindDocument(string accountId, string name)
		{
			return Account(accountId)["Documents"][name] as JsonObject;
		}

		public void StoreDocument(string accountId, string name, int dataStructureVersion, JsonObject document)
		{
			JsonObject account = Account(accountId);
			account["Documents"][name] = new JsonObject
			{
				["DataStructureVersion"] = dataStructureVersion,
				["Document"] = document
			};
			Write(AccountFile(accountId), account);
		}

		/// <summary>
		/// The account that owns a network user id, or null.
		/// </summary>
		public string NetworkOwner(string networkKey)
		{
			return Api.Text(m_Networks[networkKey] as JsonObject, "Account");
		}

		public void StoreNetworkUser(string networkKey, string accountId, string displayName, string imageUrl)
		{
			m_Networks[networkKey] = new JsonObject
			{
				["Account"] = accountId,
				["DisplayName"] = displayName,
				["NetworkImageUrl"] = imageUrl
			};
			Write(m_NetworksFile, m_Networks);
		}

		private JsonObject Account(string accountId)
		{
			JsonObject account;
			if (!m_Accounts.TryGetValue(accountId, out account))
			{
				string file = AccountFile(accountId);
				account = File.Exists(file)
					? (JsonObject)JsonNode.Parse(File.ReadAllText(file))
					: new JsonObject { ["Id"] = accountId, ["Documents"] = new JsonObject() };
				m_Accounts[accountId] = account;
			}
			return account;
		}

		/// <summary>
		/// Letters, digits and '-' stay; any other character becomes _XXXX (its UTF-16 code), so names don't collide.
		/// </summary>
		private string AccountFile(string accountId)
		{
			StringBuilder name = new StringBuilder();
			foreach (char c in accountId)
			{
				if (char.IsAsciiLetterOrDigit(c) || c == '-')
				{
					name.Append(c);
				}
				else
				{
					name.Append('_').Append(((int)c).ToString("X4"));
				}
			}
			return Path.Combine(m_AccountsDir, name + ".json");
		}

		private static void Write(string file, JsonObject content)
		{
			string temporary = file + ".tmp";
			File.WriteAllText(temporary, content.ToJsonString(Api.FileJsonOptions));
			File.Move(temporary, file, true);
		}
	}
}
