// Stand-in for the engine's UnityEngine.Networking web requests (the engine is not rebuilt here): only file:// URLs
// of WAV audio, read at once; the clip's length comes from the RIFF header.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        internal string Url;
        internal AudioClip Clip;
        private bool failed;

        public bool isNetworkError { get { return failed; } }
        /// <summary>
        /// The engine sets this for an HTTP error status; this stub has no HTTP and always gives
        /// false.
        /// </summary>
        public bool isHttpError { get { return false; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = Url.StartsWith("file://") ? Url.Substring("file://".Length) : Url;
            float length = File.Exists(path) ? WavLength(File.ReadAllBytes(path)) : -1f;
            failed = length < 0f;
            Clip = failed ? null : new AudioClip(Path.GetFileNameWithoutExtension(path), length);
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        // Seconds of audio in a RIFF/WAVE image, or -1 when it is not one.
        private static float WavLength(byte[] wav)
        {
            if (wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
            {
                return -1f;
            }
            int channels = 0;
            int sampleRate = 0;
            int bits = 0;
            for (int at = 12; at + 8 <= wav.Length;)
            {
                string id = Encoding.ASCII.GetString(wav, at, 4);
                int size = System.BitConverter.ToInt32(wav, at + 4);
                if (size < 0)
                {
                    return -1f;
                }
                if (id == "fmt " && at + 24 <= wav.Length)
                {
                    channels = System.BitConverter.ToInt16(wav, at + 10);
                    sampleRate = System.BitConverter.ToInt32(wav, at + 12);
                    bits = System.BitConverter.ToInt16(wav, at + 22);
                }
                else if (id == "data")
                {
                    int bytesPerSecond = channels * (bits / 8) * sampleRate;
                    return bytesPerSecond > 0 ? (float)size / bytesPerSecond : -1f;
                }
                at += 8 + size + (size & 1);
            }
            return -1f;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// The audioType argument is ignored: the stub parses any file as WAV, where the engine
        /// decodes by the given type.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest { Url = uri };
        }
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www)
        {
            return www.Clip;
        }
    }
}
