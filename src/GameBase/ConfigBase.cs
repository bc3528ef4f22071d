/*
 * Keeps the service endpoint addresses and the game host name as constants, and declares the
 * abstract per-tick update contract for controllers.
 */
namespace GameBase
{
	public class ConfigBase
	{
		/// <summary>
		/// Because these are const, their values are copied into any assembly that references them
		/// at compile time. A change takes effect there only after that assembly is rebuilt.
		/// </summary>
		public const string csWebRechargeUlr   = "http://pay.cardportal.example";
		public const string csSSOUrl           = "http://api.cardportal.example/sso/json/invoke";
		public const string csDressPropUrl     = "http://3dprop.cardportal.example/json/invoke";
		public const string csHostName         = "game.cardhost.example";
		public const string csPropsUrl         = "http://api.cardportal.example/mobile-store/json/invoke";
		public const string csAgreementUrl     = "http://www.cardportal.example/guide/registration-agreement.txt";
		public const string csDressConfigUrl   = "http://3ddressconfig.cardportal.example/DressConfigs.html";
		public const string csDressStoreUrl    = "http://3dstore.cardportal.example/json/invoke";
		public const string csRegisterUrl      = "http://api.cardportal.example/acc/json/invoke";
		public const string csFetchCodeUrl     = "http://api.cardportal.example/vcode/fetch-yzm";
		public const string csCPAUrl           = "http://cpa.cardportal.example/user/command";
        public const string csNotificationUrl  = "http://api.cardportal.example/client-notices/json/invoke";
	}
	
	/// <summary>
	/// Subclasses supply update, which is called with the elapsed milliseconds.
	/// </summary>
	public abstract class IControllerBase
	{
		public abstract void update(long msElapsed);
	}
}
