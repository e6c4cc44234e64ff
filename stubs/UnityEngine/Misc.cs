// Stand-in for the Unity engine: Debug, PlayerPrefs (in memory), SystemInfo, Application, WWW and
// WWWForm (handed to Player.RequestHandler), and the VideoPlayer.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where the log goes; nowhere unless the host says so.</summary>
        public static TextWriter Out = TextWriter.Null;

        public static void Log(object message) { Out.WriteLine(message); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static string GetString(string key) { string v; return values.TryGetValue(key, out v) ? v : ""; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceModel { get { return "PC"; } }
    }

    public enum SystemLanguage
    {
        Arabic, Catalan, Chinese, English, French, German, Italian, Japanese, Korean, Portuguese,
        Russian, Spanish, Thai, Turkish, Ukrainian, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>
        /// Always English here, whereas Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
    }

    /// <summary>Done when made: the host's request handler answers at once.</summary>
    public class WWW
    {
        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            string answer = Player.RequestHandler == null ? null : Player.RequestHandler(url, form == null ? null : form.fields);
            if (answer == null) error = "404 Not Found";
            else text = answer;
        }

        public string url { get; private set; }
        public string text { get; private set; } = "";
        public string error { get; private set; }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip }

    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        public bool playOnAwake = true;
        public VideoSource source;
        public VideoClip clip;
        public bool isLooping;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public Texture texture { get; private set; }

        /// <summary>
        /// Preparation completes at once here, and the texture only carries the clip's name. Unity
        /// prepares asynchronously and fills the texture with video frames.
        /// </summary>
        public void Prepare() { isPrepared = true; texture = new Texture { name = clip == null ? "" : clip.name }; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
