using System.Linq;
using UnityEngine;

namespace Tests.Feedback
{
    /// <summary>
    /// The scene pieces of sound and music: the SfxPlayer, the SoundBridge holding the SfxGroups
    /// assets by its field names, tracks and track players.
    /// </summary>
    public static class FeedbackRig
    {
        /// <summary>
        /// The SfxPlayer, then a fifth of a second played: an option's first play counts as an
        /// overlap until the clock has passed its threshold.
        /// </summary>
        public static SfxPlayer SfxPlayer()
        {
            var player = Host.Build("SfxPlayer", go => go.AddComponent<SfxPlayer>()).GetComponent<SfxPlayer>();
            Engine.Step(0.2f);
            return player;
        }

        /// <summary>The SoundBridge as the scene holds it: each slot is the SfxGroups asset of its name.</summary>
        public static SoundBridge SoundBridge()
        {
            return Host.Build("SoundBridge", go =>
            {
                var bridge = go.AddComponent<SoundBridge>();
                foreach (var field in typeof(SoundBridge).GetFields().Where(f => f.FieldType == typeof(SfxGroup)))
                {
                    field.SetValue(bridge, Resources.Load<SfxGroup>("SfxGroups/" + field.Name));
                }
            }).GetComponent<SoundBridge>();
        }

        /// <summary>The sources of the SfxPlayer's pools that are playing now.</summary>
        public static AudioSource[] Playing() =>
            Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToArray();

        /// <summary>The sources playing one of the group's options.</summary>
        public static AudioSource[] Playing(SfxGroup group) =>
            Playing().Where(s => group.SfxOptions.Any(o => o.AudioClip == s.clip)).ToArray();

        public static Track Track(Track.TrackType type, bool loop = true, float volume = 1f, float length = 60f)
        {
            var track = ScriptableObject.CreateInstance<Track>();
            Host.Set(track, "trackType", type);
            Host.Set(track, "audioClip", new AudioClip { length = length });
            Host.Set(track, "loop", loop);
            Host.Set(track, "volume", volume);
            return track;
        }

        /// <summary>A TrackPlayer with its two sources (OnValidate gathers them).</summary>
        public static TrackPlayer TrackPlayer(Track.TrackType type)
        {
            return Host.Build(type + "Player", go =>
            {
                go.AddComponent<AudioSource>().playOnAwake = false;
                go.AddComponent<AudioSource>().playOnAwake = false;
                Host.Add<TrackPlayer>(go, ("trackType", type));
            }).GetComponent<TrackPlayer>();
        }

        public static AudioSource Source(TrackPlayer player, Track track) =>
            player.GetComponents<AudioSource>().SingleOrDefault(s => s.clip == track.AudioClip && s.isPlaying);
    }
}
