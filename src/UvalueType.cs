/// <summary>
/// Which of sUnitValue's ValueInt, ValueFloat, ValueBool and ValueString holds the value.
/// </summary>
public enum UvalueType
{
    Int,
    Float,
    Bool,
    String,
}
