/*
 * Plain data records for board messages, daily tasks, mail, activities, seven-day registration
 * rewards, lucky draws, fragments and logs. None of them has logic. Times come in mixed forms:
 * ints such as createtime and yyyymmdd on some records, and strings such as begintime, endtime and
 * time on others. Yes/no states such as hasget, iswin and isreattack are ints, not bools.
 */
namespace Assets.Scripts.Game.Framework
{
	/// <summary>
	/// 留言板
	/// </summary>
	public class MessBoardInfo
	{ 
        public string msg; 
        public int uid; 
        public int id; 
        public int integral; 
        public string nickname;
	}
    /// <summary>
    /// 每天任务
    /// </summary>
    public class DailyTask
    { 
        public int curnum; 
        public int gifttype; 
        public int giftnum; 
        public int num; 
        /// <summary>
        /// Claimed state is an int flag rather than a bool.
        /// </summary>
        public int hasget; 
        public int id; 
        public int taskid; 
        public string title; 
        public int triggerid; 
        public int uid; 
        /// <summary>
        /// The whole day is held in a single int field rather than as a date type.
        /// </summary>
        public int yyyymmdd;
    }
    /// <summary>
    /// ju邮件
    /// </summary>
    public class Mail 
    { 
        public int msgid; 
        public string msg; 
        public int hasget; 
        public int createtime; 
        /// <summary>
        /// The attachment stays an unparsed string here; any structure inside it is read elsewhere.
        /// </summary>
        public string attach; 
        public int astatus;
    } 
    /// <summary>
    /// 活动
    /// </summary>
    public class Activity 
    { 
        public int id; 
        public string title; 
        /// <summary>
        /// Begin and end times are kept as strings and are not parsed or compared here.
        /// </summary>
        public string begintime; 
        public string endtime; 
        public string content;
    } 
    /// <summary>
    /// 七天注册
    /// </summary>
    public class RegisterInfo 
    { 
        public int date; 
        public int code; 
        public int num; 
        public int goodstype;
    } 
    /// <summary>
    /// 抽奖
    /// </summary>
    public class LuckDrawInfo 
    { 
        public int code; 
        public int goodstype; 
        public int num; 
        /// <summary>
        /// Keep the spelling selecet as it stands, because renaming a field changes the name every
        /// reference uses.
        /// </summary>
        public int selecet;
    } 
    /// <summary>
    /// 碎片
    /// </summary>
    public class FragmentInfo 
    { 
        public int id; 
        public string title; 
        public int exchange; 
        /// <summary>
        /// fragmentid is a string even though the entry's own id is an int.
        /// </summary>
        public string fragmentid; 
        public int type; 
        public string icon; 
        public int num;
    } 
    /// <summary>
    /// 日志
    /// </summary>
    public class LogInfo 
    { 
        public int attuid; 
        public string show; 
        public int id; 
        public int type; 
        public int iswin; 
        public int isreattack; 
        public string time;
    } 
}
