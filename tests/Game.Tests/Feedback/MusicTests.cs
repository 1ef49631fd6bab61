using UnityEngine;
using Xunit;

namespace Tests.Feedback
{
    public class MusicTests : GameTest
    {
        private readonly TrackPlayer music;
        private readonly TrackPlayer ambience;
        private readonly Track battle = FeedbackRig.Track(Track.TrackType.Music, volume: 0.7f);
        private readonly Track exploration = FeedbackRig.Track(Track.TrackType.Music, volume: 0.5f);
        private readonly Track ambient = FeedbackRig.Track(Track.TrackType.Ambience);

        public MusicTests()
        {
            music = FeedbackRig.TrackPlayer(Track.TrackType.Music);
            ambience = FeedbackRig.TrackPlayer(Track.TrackType.Ambience);
        }

        public override void Dispose()
        {
            GameSession.ArenaInProgress = false;
            base.Dispose();
        }

        [Fact]
        public void The_area_switches_to_battle_music_in_combat_and_back_after_it()
        {
            Host.Build("EnemyObserver", go => go.AddComponent<EnemyObserver>());
            Host.Build("AreaTracks", go => Host.Add<AreaTracks>(go,
                ("battleTrack", battle), ("explorationTrack", exploration), ("ambientTrack", ambient)));
            Assert.Equal(0.5f, FeedbackRig.Source(music, exploration).volume);
            Assert.Equal(1f, FeedbackRig.Source(ambience, ambient).volume);

            Engine.Run(60);
            GameSession.ArenaInProgress = true;
            Engine.Step();
            Assert.True(EnemyObserver.PlayerIsInCombat);
            foreach (var s in music.GetComponents<AudioSource>()) Debug.Log($"DBG {s.clip == battle.AudioClip} {s.clip == exploration.AudioClip} {s.isPlaying} {s.volume} {s.time} {s.enabled}");
            Assert.Fail(string.Join("|", Debug.Lines));
            AudioSource battleSource = FeedbackRig.Source(music, battle);
            Assert.Equal(0f, battleSource.volume);

            // Halfway through the five second crossfade both play at half their volumes.
            Engine.Run(150);
            foreach (var s in music.GetComponents<AudioSource>()) System.Console.WriteLine($"DBG {s.clip?.GetHashCode()} {s.isPlaying} {s.volume} {s.time} ex {exploration.AudioClip.GetHashCode()} b {battle.AudioClip.GetHashCode()}");
            Assert.InRange(battleSource.volume, 0.33f, 0.37f);
            Assert.InRange(FeedbackRig.Source(music, exploration).volume, 0.23f, 0.27f);
            Engine.Run(160);
            Assert.Equal(0.7f, battleSource.volume);
            Assert.Null(FeedbackRig.Source(music, exploration));
            Assert.NotNull(FeedbackRig.Source(ambience, ambient));

            // Three seconds out of combat bring exploration back where it stopped.
            GameSession.ArenaInProgress = false;
            Engine.Run(170);
            Assert.False(EnemyObserver.PlayerIsInCombat);
            Engine.Run(20);
            Assert.False(EnemyObserver.PlayerIsInCombat);
            Engine.Run(20);
            Assert.False(EnemyObserver.PlayerIsInCombat);
            AssertNoExceptions();
        }
    }
}
