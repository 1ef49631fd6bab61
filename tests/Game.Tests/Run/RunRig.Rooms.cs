using System;
using PlayerLogic;
using UnityEngine;

namespace Tests.Run
{
    public static partial class RunRig
    {
        /// <summary>
        /// The level content whose tiles are rooms (RoomTile); their spawners clone an enemy prefab
        /// (EnemyRig's) and spawn on level ready when enemies is set.
        /// </summary>
        public static Action<GameObject> RoomLevel(bool enemies) => go =>
        {
            GameObject enemy = EnemyRig.Prefab(null).gameObject;
            LevelContent(go, t => RoomTile(t, enemy, enemies));
        };

        /// <summary>
        /// A room as its tile prefab holds it: a 10x4x10 tile with two doorways (each with a door),
        /// two modules offering a floor plate, an enemy spawner over one spawn point and the
        /// RoomEventHandler.
        /// </summary>
        public static void RoomTile(GameObject go, GameObject enemy, bool enemies)
        {
            var tile = go.AddComponent<DunGen.Tile>();
            tile.OverrideAutomaticTileBounds = true;
            tile.TileBoundsOverride = new Bounds(Vector3.zero, new Vector3(10f, 4f, 10f));
            foreach (float z in new[] { -5f, 5f })
            {
                GameObject doorway = Host.Child(go, "Doorway", typeof(DunGen.Doorway));
                doorway.transform.localPosition = new Vector3(0f, 0f, z);
                doorway.transform.forward = new Vector3(0f, 0f, z);
                Host.Add<Door>(Host.Child(doorway, "Door"));
            }
            for (int i = 0; i < 2; i++)
            {
                Tests.Rooms.RoomsRig.PlateModule(go, i, new Vector3(3f * i - 1.5f, 0f, 3f));
            }
            Host.Child(go, "SpawnPoint", typeof(SpawnPoint)).transform.localPosition = new Vector3(0f, 0f, -3f);
            var spawnable = new DepthSpawnable();
            Host.Set(spawnable, "prefab", enemy);
            Host.Set(spawnable, "weight", 1f);
            Host.Add<EnemySpawner>(Host.Child(go, "EnemySpawner"), ("spawnPointRoot", go.transform), ("enemySpawnables", new[] { spawnable }));
            Host.Add<RoomEventHandler>(go, ("spawnFloorPlates", true), ("spawnEnemies", enemies));
        }

        /// <summary>
        /// The level scene's challenge orb controller and pursuer controller (an EnemyRig pursuer,
        /// its spawn effect, and a cooldown of the given seconds).
        /// </summary>
        public static void Pursuer(float cooldown)
        {
            Host.Build("ChallengeOrbController", go => go.AddComponent<ChallengeOrbs.ChallengeOrbController>());
            ParticleSystem particles = Host.Prefab("PursuerSpawnFx", p => p.AddComponent<ParticleSystem>()).GetComponent<ParticleSystem>();
            Host.Build("PursuerController", go => Host.Add<PursuerController>(go,
                ("Pursuer", EnemyRig.Prefab(null)),
                ("SpawnEffect", Host.Add<EffectsPlayer>(Host.Child(go, "SpawnEffect"), ("particleEffect", particles))),
                ("SpawnCooldownMinMax", new Vector2(cooldown, cooldown))));
        }
    }
}
