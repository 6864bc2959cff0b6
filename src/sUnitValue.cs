/*
 * A plain record of one value, kept in typed public fields with no behaviour.
 */
using UnityEngine;

public class sUnitValue
{
	public UvalueType ValueType;
	public int ValueInt;
	public float ValueFloat;
	public bool ValueBool;
	public string ValueString;
	public int millTime;
	public sUnitValue(){
	}
}
