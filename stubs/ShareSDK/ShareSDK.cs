// Stand-in for the ShareSDK Unity plug-in (cn.sharesdk.unity3d), the service that posts a web
// page to Weibo, QQ, QZone and WeChat: only the members the game's scripts call. No sharing
// service or app is here, so ShareContent records what would be shared (ShareSDK.shares, for
// tests) and, as the plug-in does once the app reports back, answers Success through
// shareHandler in this component's next Update (so its object must be active). Written from
// the callers in src, not from the plug-in's source.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable result);

    public enum PlatformType
    {
        SinaWeibo = 1,
        QZone = 6,
        WeChat = 22,
        WeChatMoments = 23,
        QQ = 24
    }

    public enum ResponseState
    {
        Success = 1,
        Fail = 2,
        Cancel = 3
    }

    public class ContentType
    {
        public const int Webpage = 4;
    }

    public class ShareContent
    {
        public string text;
        public string imageUrl;
        public string title;
        public string titleUrl;
        public string url;
        public int shareType;

        public void SetText(string text) { this.text = text; }
        public void SetImageUrl(string imageUrl) { this.imageUrl = imageUrl; }
        public void SetTitle(string title) { this.title = title; }
        public void SetTitleUrl(string titleUrl) { this.titleUrl = titleUrl; }
        public void SetUrl(string url) { this.url = url; }
        public void SetShareType(int shareType) { this.shareType = shareType; }
    }

    public class ShareSDK : MonoBehaviour
    {
        /// <summary>Every share asked for in this process, oldest first.</summary>
        public static readonly List<(PlatformType platform, ShareContent content)> shares = new List<(PlatformType, ShareContent)>();

        public EventHandler shareHandler;

        private int lastReqID;
        private readonly List<(int reqID, PlatformType platform)> pending = new List<(int, PlatformType)>();

        /// <summary>Records the share and returns its request id; the result follows in the next Update.</summary>
        public int ShareContent(PlatformType platform, ShareContent content)
        {
            shares.Add((platform, content));
            Debug.Log("ShareSDK.ShareContent(" + platform + ", " + content.title + ", " + content.url + ")");
            lastReqID++;
            pending.Add((lastReqID, platform));
            return lastReqID;
        }

        private void Update()
        {
            var done = pending.ToArray();
            pending.Clear();
            foreach (var share in done)
            {
                if (shareHandler != null)
                {
                    shareHandler(share.reqID, ResponseState.Success, share.platform, new Hashtable());
                }
            }
        }
    }
}
