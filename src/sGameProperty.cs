/*
 * A key-value store that adds no members beyond those it inherits from sKVData.
 */
using sCloud;
using UnityEngine;
using LitJson;

public class sGameProperty : sKVData
{
    public sGameProperty()
	{
    }
}
