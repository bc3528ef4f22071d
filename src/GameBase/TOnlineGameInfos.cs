/*
 * Keeps one shared settings object, created on first request and returned unchanged afterwards.
 * Callers write and read its public fields directly, so a value set by one caller is seen by all.
 */
namespace GameBase
{
	public class TOnlineGameInfos
	{
		private static TOnlineGameInfos m_Infos;

		public int port;

		public string gameSign;

		public string clientVersion;

		public int msActivityConnectionTime;

		public int minPlayerCount;

		public long msMaxWarningTime;

		public long msMaxOverTime;

		public int msTimeBankSpan;

		public float clientDressConfigVersion;

		public string rechargeUrl;

		public string singleTaskUrl;

		public string AppID;

		/// <summary>
		/// Private, so every caller must go through instance().
		/// </summary>
		private TOnlineGameInfos()
		{
			this.reset();
		}

		private void reset()
		{
			this.singleTaskUrl = string.Empty;
			this.port = 0;
			this.gameSign = string.Empty;
			this.clientVersion = string.Empty;
			this.msActivityConnectionTime = 0;
			// Time bank span is the only default that is not empty or zero.
			this.msTimeBankSpan = 10000;
			this.minPlayerCount = 0;
			this.msMaxWarningTime = 0L;
			this.clientDressConfigVersion = 0f;
			this.msMaxOverTime = 0L;
			this.rechargeUrl = string.Empty;
			this.AppID = string.Empty;
		}

		public static TOnlineGameInfos instance()
		{
			// Only the first call builds the object.
			if (TOnlineGameInfos.m_Infos == null)
			{
				TOnlineGameInfos.m_Infos = new TOnlineGameInfos();
			}
			return TOnlineGameInfos.m_Infos;
		}
	}
}
