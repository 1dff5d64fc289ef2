// A stand-in of the Unity engine (no rendering, no audio device): a mixer is only a set of named groups.
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly AudioMixerGroup[] groups;

        public AudioMixer(params string[] groupNames)
        {
            groups = groupNames.Select(n => new AudioMixerGroup { name = n }).ToArray();
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.Where(g => g.name.StartsWith(subPath)).ToArray();
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }
    }
}
