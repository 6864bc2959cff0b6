/*
 * Plain data records for account details, version upgrade info, recharge results, error replies
 * and server entries. None has logic. Flags such as autoLogin, isMust, isopen, isDefault and isNew
 * are ints, and ErrorInfo keeps its code as a string.
 */
namespace Assets.Scripts.Game.Framework
{
	//用户账户信
	public class UserAccount
	{
		public string userName;
		public string secretUserName; 
		public int autoLogin;
	}
	
	//版本升级信息
	public class VersionCfg
	{
		public int id;
		public string appkey;
		public string version;
		public string downurl;
		public int isMust;
		public string updatecontent;
		public int isopen;
	}
	
	public class Recharge 
	{
		public int amount; 
		public int diamond; 
		public int code; 
		/// <summary>
		/// Gold, arm and diamond results are strings here, while amount and diamond are ints.
		/// </summary>
		public string getgold; 
		public string arm; 
		public string getdiamond; 
		public int paystate;
	}
	
	public class ErrorInfo 
	{
		public string code; 
		public string msg;
	}

	//服务器信息
	public class ServerInfo
	{
		public string serverName;
		public string serverCode;
		public string serverUrl;
		public int isDefault;
		public int isNew;
	}
}
