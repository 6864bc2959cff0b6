using UnityEngine;

/// <summary>
/// The port screen's mail indicator, refreshed after a mail is read, claimed or deleted. Not
/// written yet.
/// </summary>
public class ShowMail : Singleton<ShowMail>
{
    public void RefreshUI()
    {
    }
}
