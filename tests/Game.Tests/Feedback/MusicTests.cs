/*
 * Checks music and ambience playback through two TrackPlayers: combat crossfades, the end of a
 * one-shot track, and a reset. The constructor builds the players and three tracks before each
 * test, so each Play call finds a player of the track's type. The tracks have different volumes,
 * so each source can be identified by its volume as well as its clip. Dispose clears the static
 * arena flag that the combat test sets.
 */
using UnityEngine;
using Xunit;

namespace Tests.Feedback
{
    public class MusicTests : GameTest
    {
        private readonly TrackPlayer music;
        private readonly TrackPlayer ambience;
        private readonly Track battle;
        private readonly Track exploration;
        private readonly Track ambient;

        public MusicTests()
        {
            music = FeedbackRig.TrackPlayer(Track.TrackType.Music);
            ambience = FeedbackRig.TrackPlayer(Track.TrackType.Ambience);
            battle = FeedbackRig.Track(Track.TrackType.Music, volume: 0.7f);
            exploration = FeedbackRig.Track(Track.TrackType.Music, volume: 0.5f);
            ambient = FeedbackRig.Track(Track.TrackType.Ambience);
        }

        public override void Dispose()
        {
            // ArenaInProgress is static session state, so it is cleared here even when a test
            // fails partway through.
            GameSession.ArenaInProgress = false;
            base.Dispose();
        }

        [Fact]
        public void The_area_switches_to_battle_music_in_combat_and_back_after_it()
        {
            Host.Build("EnemyObserver", go => go.AddComponent<EnemyObserver>());
            Host.Build("AreaTracks", go => Host.Add<AreaTracks>(go,
                ("battleTrack", battle), ("explorationTrack", exploration), ("ambientTrack", ambient)));
            // Building AreaTracks on its own starts exploration at its 0.5 volume and ambience at
            // 1.
            Assert.Equal(0.5f, FeedbackRig.Source(music, exploration).volume);
            Assert.Equal(1f, FeedbackRig.Source(ambience, ambient).volume);

            Engine.Run(60);
            // Raising the arena flag puts the player in combat on the next step, and the battle
            // track starts silent at 0.
            GameSession.ArenaInProgress = true;
            Engine.Step();
            Assert.True(EnemyObserver.PlayerIsInCombat);
            AudioSource battleSource = FeedbackRig.Source(music, battle);
            Assert.Equal(0f, battleSource.volume);

            // Halfway through the five second crossfade both play at half their volumes.
            Engine.Run(150);
            // Battle near 0.35 is half of its 0.7, and exploration near 0.25 is half of its 0.5.
            Assert.InRange(battleSource.volume, 0.33f, 0.37f);
            Assert.InRange(FeedbackRig.Source(music, exploration).volume, 0.23f, 0.27f);
            Engine.Run(160);
            Assert.Equal(0.7f, battleSource.volume);
            // After the crossfade exploration has stopped, while ambience on its own player keeps
            // playing.
            Assert.Null(FeedbackRig.Source(music, exploration));
            Assert.NotNull(FeedbackRig.Source(ambience, ambient));

            // Three seconds out of combat bring exploration back where it stopped.
            GameSession.ArenaInProgress = false;
            Engine.Run(170);
            // 170 frames after the flag is cleared the player still counts as in combat; 20 more
            // frames must end it.
            Assert.True(EnemyObserver.PlayerIsInCombat);
            Engine.Run(20);
            Assert.False(EnemyObserver.PlayerIsInCombat);
            // Exploration resumes between six and seven seconds into its clip rather than
            // restarting from zero.
            Assert.InRange(FeedbackRig.Source(music, exploration).time, 6f, 7f);
            AssertNoExceptions();
        }

        [Fact]
        public void A_track_played_after_a_finished_one_shot_track_starts_audible_and_stays_so()
        {
            Track sting = FeedbackRig.Track(Track.TrackType.Music, loop: false, length: 2f);
            // The two-second one-shot must have ended and released its source within 180 frames.
            sting.Play();
            Engine.Run(180);
            Assert.Null(FeedbackRig.Source(music, sting));

            exploration.Play();
            AudioSource source = FeedbackRig.Source(music, exploration);
            // The next track starts at its full 0.5 volume and keeps it over 360 frames, so
            // nothing left over from the one-shot fades it.
            Assert.Equal(0.5f, source.volume);
            Engine.Run(360);
            Assert.Equal(0.5f, source.volume);
            Assert.True(source.isPlaying);
            AssertNoExceptions();
        }

        [Fact]
        public void Reset_track_players_stops_all_and_forgets_where_looped_tracks_stopped()
        {
            exploration.Play();
            Engine.Run(120);
            battle.Play();
            Engine.Run(360);

            // After the reset every music source has no clip, and exploration then starts at time
            // 0 and volume 0.5 instead of resuming.
            TrackPlayer.ResetTrackPlayers();
            Assert.All(music.GetComponents<AudioSource>(), s => Assert.Null(s.clip));

            exploration.Play();
            Assert.Equal(0f, FeedbackRig.Source(music, exploration).time);
            Assert.Equal(0.5f, FeedbackRig.Source(music, exploration).volume);
            AssertNoExceptions();
        }
    }
}
