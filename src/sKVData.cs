/*
 * Stores values by string key, with each key owning one sUnitValue record that has separate int
 * and string slots. The setters create that record on first use, and the getters return a default
 * for absent keys.
 */
using System.Collections.Generic;

/// <summary>
/// key-value
/// value support types(int string)
/// </summary>
public class sKVData
{
	// key-value list
	public Dictionary<string,sUnitValue> valueMap = new Dictionary<string, sUnitValue>();
	
	public sKVData()
	{
		valueMap.Clear();
	}
	
	public virtual void OnUpdateIntValue(string _key , int _oldvalue , int _newvalue){
	}
	
	public virtual void OnUpdateStringValue(string _key , string _oldvalue , string _newvalue){
	}
	
	// set int value
	public void SetIntValue(string _key, int _value)
	{
		sUnitValue unitValue = null;
		// Both setters share the key's record, so setting an int keeps any string stored earlier
		// under that key.
		if (!valueMap.ContainsKey(_key))
		{
			unitValue = new sUnitValue();
			valueMap.Add (_key , unitValue);
		}
		else{
			unitValue = valueMap[_key];
		}
		unitValue.ValueInt = _value;
	}
	
	// get int value
	public int GetIntValue(string _key)
	{
		if (valueMap.ContainsKey(_key)){
			sUnitValue unitValue = valueMap[_key];
			return unitValue.ValueInt;
		}
		// An absent key reads as 0, the same as a stored 0.
		return 0;
	}
	
	// set string value
	public void SetStringValue(string _key , string _value){
		sUnitValue unitValue = null;
		if (!valueMap.ContainsKey(_key)) {
			unitValue = new sUnitValue();
			valueMap.Add(_key , unitValue);
		} else {
			unitValue = valueMap[_key];
		}
		unitValue.ValueString = _value;
	}
	
	// get string value
	public string GetStringValue(string _key){
		if (!valueMap.ContainsKey(_key)) {
			return string.Empty;
		}
		// A key created only by SetIntValue returns null here, not string.Empty.
		return valueMap[_key].ValueString;
	}
	
	public void Clear(){
		valueMap.Clear();
	}
}
