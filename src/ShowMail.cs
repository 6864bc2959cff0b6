using System.Collections;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;

/// <summary>
/// The port screen's mail indicator. It keeps GsGameData.DicMail from the "maillist" reply and
/// shows its marker while a mail is unread or holds an attachment not claimed yet; MailPanel and
/// MailInfo refresh it after a mail is read, claimed or deleted.
/// </summary>
public class ShowMail : Singleton<ShowMail>
{
    public GameObject goMailPoint;
    Hashtable table;

    void Awake()
    {
        table = new Hashtable();
        Messenger.AddListener<JsonData>("maillist", OnMailList);
    }

    void Start()
    {
        // The marker reflects the mailbox as soon as the port opens.
        Singleton<GsGameNet>.Instance.GetGameData("maillist", table);
    }

    void OnDestroy()
    {
        table.Clear();
        Messenger.RemoveListener<JsonData>("maillist", OnMailList);
        OnDiscard();
    }

    /// <summary>
    /// Replaces DicMail with the listed mails; a selection of mails no longer listed is dropped.
    /// </summary>
    private void OnMailList(JsonData json)
    {
        Singleton<GsGameData>.Instance.DicMail.Clear();
        for (int i = 0; i < json.Count; i++)
        {
            Mail mail = JsonUtility.FromJson<Mail>(json[i].ToJson());
            Singleton<GsGameData>.Instance.DicMail.Add(mail.msgid, mail);
        }
        Singleton<GsGameData>.Instance.MailIdList.RemoveAll(id => !Singleton<GsGameData>.Instance.DicMail.ContainsKey(id));
        RefreshUI();
    }

    public void RefreshUI()
    {
        bool show = false;
        foreach (Mail mail in Singleton<GsGameData>.Instance.DicMail.Values)
        {
            if (mail.astatus == 0 || (mail.attach != string.Empty && mail.hasget == 0))
            {
                show = true;
            }
        }
        goMailPoint.SetActive(show);
    }
}
