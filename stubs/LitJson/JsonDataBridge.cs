// Stand-in bridge for LitJson: the game's scripts call JsonData.Contains(string),
// which the served LitJson 0.19.0 package names ContainsKey. This extension hands on to it.
using LitJson;

public static class JsonDataBridge
{
	public static bool Contains(this JsonData data, string key)
	{
		return data.ContainsKey(key);
	}
}
