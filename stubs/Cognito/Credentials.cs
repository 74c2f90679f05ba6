// Cloud save stand-in (Amazon region and Cognito Identity credentials; identities are made on this
// machine): one identity per login, derived from provider and token, or a new one for an
// unauthenticated start.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Amazon
{
	public sealed class RegionEndpoint
	{
		public static readonly RegionEndpoint EUWest1 = new RegionEndpoint("eu-west-1");

		internal readonly string name;

		private RegionEndpoint(string name) { this.name = name; }
	}
}

namespace Amazon.CognitoIdentity
{
	/// <summary>
	/// The identity is fixed at its first use (DatasetUtils.GetIdentityId or a sync): the login's
	/// when one was added, otherwise a new unauthenticated one. A login added after an
	/// unauthenticated identity was used switches to the login's identity, and the next sync has
	/// the store take over the old identity's data. Later logins do not change an authenticated
	/// identity.
	/// </summary>
	public class CognitoAWSCredentials
	{
		private readonly RegionEndpoint region;
		private readonly Dictionary<string, string> logins = new Dictionary<string, string>();
		private string identityId;
		private bool authenticated;
		private bool cleared;

		/// <summary>
		/// The unauthenticated identity whose data the store has still to move to identityId.
		/// </summary>
		internal string pendingMergeFrom;

		/// <summary>
		/// Old identity to the new one that took its data over unchanged, so local copies stay valid.
		/// </summary>
		internal readonly Dictionary<string, string> carriedOver = new Dictionary<string, string>();

		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
		{
			if (string.IsNullOrEmpty(identityPoolId)) throw new ArgumentException("An identity pool id is needed.", "identityPoolId");
			if (region == null) throw new ArgumentNullException("region");
			this.region = region;
		}

		internal string CurrentIdentityId { get { return identityId; } }

		public void AddLogin(string provider, string token)
		{
			if (provider == null) throw new ArgumentNullException("provider");
			if (token == null) throw new ArgumentNullException("token");
			logins[provider] = token;
			cleared = false;
			if (authenticated) return;
			if (identityId != null) pendingMergeFrom = identityId;
			identityId = LoginIdentityId(provider, token);
			authenticated = true;
		}

		/// <summary>
		/// Forgets the identity and the logins; until a login is added again there is no identity
		/// and syncs fail.
		/// </summary>
		public void Clear()
		{
			logins.Clear();
			identityId = null;
			authenticated = false;
			pendingMergeFrom = null;
			cleared = true;
		}

		/// <summary>
		/// Null after Clear until a login is added.
		/// </summary>
		internal string GetIdentityId()
		{
			if (identityId == null && !cleared) identityId = region.name + ":" + Guid.NewGuid().ToString("D");
			return identityId;
		}

		private string LoginIdentityId(string provider, string token)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(provider + "\n" + token));
			return region.name + ":" + new Guid(new ReadOnlySpan<byte>(hash, 0, 16)).ToString("D");
		}
	}
}
