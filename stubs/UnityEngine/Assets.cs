// A stand-in of the Unity engine (no rendering, no audio device): assets, textures, sound, renderers and cameras.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5,
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
    }

    public enum FFTWindow
    {
        BlackmanHarris = 5,
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        byte[] rgba;    // decoded pixels; nothing is rendered, so ReadPixels leaves them blank

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The format and mipChain arguments are ignored; the texture keeps no pixel format, unlike
        /// Unity's.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            width = image.Width;
            height = image.Height;
            rgba = image.Data;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(rgba ?? new byte[width * height * 4], width, height,
                StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Unlike Unity, which copies pixels from the current render target, this does nothing, so
        /// EncodeToPNG afterwards writes a blank image of the texture's size.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// Does nothing here; Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is ignored here, while Unity keeps it in the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(string name) { this.name = name; }

        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetTexture(string name, Texture value) => properties[name] = value;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        // length = data bytes / (channels * bytes per sample * rate), from the RIFF chunks.
        internal static AudioClip FromWav(byte[] wav)
        {
            int channels = 1, rate = 1, bits = 16, data = 0;
            for (int i = 12; i + 8 <= wav.Length;)
            {
                var id = System.Text.Encoding.ASCII.GetString(wav, i, 4);
                int size = BitConverter.ToInt32(wav, i + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(wav, i + 10);
                    rate = BitConverter.ToInt32(wav, i + 12);
                    bits = BitConverter.ToInt16(wav, i + 22);
                }
                else if (id == "data")
                    data = size;
                i += 8 + size + (size & 1);
            }
            return new AudioClip { length = (float)data / (channels * bits / 8 * rate) };
        }
    }

    // Playing is simulated with unscaled frame time.
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        readonly List<(AudioClip clip, float left)> oneShots = new List<(AudioClip, float)>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float panStereo { get; set; }
        public float time { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying => isActiveAndEnabled && (playing || oneShots.Count > 0);
        // Stand-in extra for the host: the clips PlayOneShot is playing.
        public IEnumerable<AudioClip> oneShotClips => oneShots.Select(o => o.clip);

        public void Play()
        {
            playing = clip != null;
            paused = false;
        }

        public void Stop()
        {
            playing = paused = false;
            time = 0;
            oneShots.Clear();
        }

        public void Pause()
        {
            paused = playing || oneShots.Count > 0;
            playing = false;
        }

        public void UnPause()
        {
            if (paused)
                playing = clip != null;
            paused = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
                oneShots.Add((clip, clip.length));
        }

        /// <summary>
        /// Unlike Unity, which fills samples with the spectrum of the sound being played, this stub
        /// always clears the array to zeros.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples, 0, samples.Length);

        internal void Advance(float dt)
        {
            if (paused)
                return;
            for (int i = oneShots.Count - 1; i >= 0; i--)
                if ((oneShots[i] = (oneShots[i].clip, oneShots[i].left - dt)).left <= 0)
                    oneShots.RemoveAt(i);
            if (!playing || clip == null)
                return;
            time += dt;
            if (time < clip.length)
                return;
            if (loop && clip.length > 0)
                time %= clip.length;
            else
            {
                playing = false;
                time = 0;
            }
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class LineRenderer : Renderer
    {
        internal readonly Vector3[] positions = new Vector3[2];
        internal Color startColor = Color.white, endColor = Color.white;

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => World.AllObjects()
            .Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
