// Stand-in for ShareSDK (cn.sharesdk.unity3d share service): reports what would be shared and calls the handler back.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;

namespace cn.sharesdk.unity3d
{
    /// <summary>
    /// Only the three WeChat platforms are defined here; the real ShareSDK PlatformType enum lists
    /// many more share targets.
    /// </summary>
    public enum PlatformType
    {
        WeChat = 22,
        WeChatMoments = 23,
        WeChatFavorites = 37,
    }

    public class ShareContent
    {
        internal readonly Hashtable fields = new Hashtable();
        internal readonly Dictionary<PlatformType, ShareContent> custom = new Dictionary<PlatformType, ShareContent>();

        public void SetText(string text) => fields["text"] = text;
        public void SetTitle(string title) => fields["title"] = title;
        public void SetTitleUrl(string titleUrl) => fields["titleUrl"] = titleUrl;
        public void SetUrl(string url) => fields["url"] = url;
        public void SetImagePath(string imagePath) => fields["imagePath"] = imagePath;
        public void SetImageUrl(string imageUrl) => fields["imageUrl"] = imageUrl;
        public void SetThumbImageUrl(string thumbImageUrl) => fields["thumbImageUrl"] = thumbImageUrl;
        public void SetComment(string comment) => fields["comment"] = comment;
        public void SetSite(string site) => fields["site"] = site;
        public void SetSiteUrl(string siteUrl) => fields["siteUrl"] = siteUrl;
        public void SetShareType(int shareType) => fields["type"] = shareType;
        public void SetObjectID(string objectId) => fields["objectID"] = objectId;
        public void SetShareContentCustomize(PlatformType platform, ShareContent content) => custom[platform] = content;

        // The content as sent to one platform: its customisation over the common fields.
        internal Hashtable For(PlatformType platform)
        {
            var h = new Hashtable(fields);
            if (custom.TryGetValue(platform, out var c)) foreach (DictionaryEntry e in c.fields) h[e.Key] = e.Value;
            return h;
        }
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        public EventHandler shareHandler;
        int lastReqID;

        // The platform menu opens; the user picks the first platform offered and the share goes through.
        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            // The x and y arguments are ignored here, whereas the real SDK uses them to place the
            // platform menu on iPad.
            int reqID = ++lastReqID;
            if (platforms == null || platforms.Length == 0)
                platforms = new[] { PlatformType.WeChat, PlatformType.WeChatMoments, PlatformType.WeChatFavorites };
            var platform = platforms[0];
            var data = content.For(platform);
            string Get(string k) => data[k]?.ToString();
            var parts = new List<string>();
            foreach (var k in new[] { "title", "text", "url", "imageUrl", "imagePath", "thumbImageUrl", "comment", "site" })
                if (!string.IsNullOrEmpty(Get(k))) parts.Add(k + " \"" + Get(k) + "\"");
            Player.Print("ShareSDK: platforms " + string.Join(", ", platforms) + "; share to " + platform + ": " + string.Join(", ", parts));
            var handler = shareHandler;
            // The handler always receives Success here, along with the merged content for the
            // chosen platform; the real SDK can also report a failure or a cancel by the user.
            Engine.Post(() => handler?.Invoke(reqID, ResponseState.Success, platform, data));
            return reqID;
        }
    }
}
