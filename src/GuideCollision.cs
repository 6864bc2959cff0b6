using UnityEngine;

/// <summary>
/// Added to a soldier being placed in the ship builder for the novice guide. Part of the novice
/// guide, not written yet.
/// </summary>
public class GuideCollision : MonoBehaviour
{
}
