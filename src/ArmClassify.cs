/// <summary>
/// Arm ids of the unit kinds that physical projectiles and explosions hurt only a tenth
/// (compared with HealthScript.ArmID).
/// </summary>
public enum ArmClassify
{
    Knife = 10006,
    Sickle = 10007,
}
