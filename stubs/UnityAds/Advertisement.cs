// Stand-in for the Unity Ads plugin (UnityEngine.Advertisements: ready unless a video plays; a shown video finishes a second later)
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    internal abstract class DeviceInfoPlatform
    {
        public abstract string name();
    }

    public static class Advertisement
    {
        const int VideoFrames = 30;
        // The frame hook of the video that plays; an engine reset drops it and the service is ready again.
        static Action playing;

        public static bool IsReady()
        {
            return playing == null || !Engine.FrameHooks.Contains(playing);
        }

        // One video at a time; a second Show while one plays fails at once.
        public static void Show(string zoneId, ShowOptions options)
        {
            Action<ShowResult> callback = options == null ? null : options.resultCallback;
            if (!IsReady())
            {
                if (callback != null) callback(ShowResult.Failed);
                return;
            }
            Debug.Log("Advertisement.Show " + (zoneId ?? "default zone"));
            int frames = VideoFrames;
            playing = () =>
            {
                if (--frames > 0) return;
                Engine.FrameHooks.Remove(playing);
                if (callback != null) callback(ShowResult.Finished);
            };
            Engine.FrameHooks.Add(playing);
        }
    }
}
