/*
 * Checks that status triggers placed in the world act on a player standing inside them, and that
 * the HUD shows a matching warning only while the player is inside. Hud builds the indicator UI
 * with three inactive warning children, and Indicator reads them back by private field name, so
 * the names given to Host.Add and Host.Get must match. Trigger places a trigger box carrying the
 * given status component at a point. Each test moves the player in and out of that box and runs a
 * few frames after every move so that physics can report the enter or exit.
 */
using StatusLogic;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Enemies
{
    public class StatusEffectTests : GameTest
    {
        /// <summary>
        /// Host.Get reads a serialized field by name, so renaming a field on AreaEffectIndicatorUI
        /// breaks these lookups.
        /// </summary>
        private static GameObject Indicator(AreaEffectIndicatorUI ui, string field) => Host.Get<GameObject>(ui, field);

        private static AreaEffectIndicatorUI Hud()
        {
            return Host.Build("AreaEffectIndicatorUI", go =>
            {
                // Each warning starts inactive, so a test can tell that the UI itself turned it
                // on.
                GameObject Warning(string name)
                {
                    GameObject warning = Host.Child(go, name);
                    warning.SetActive(false);
                    return warning;
                }
                Host.Add<AreaEffectIndicatorUI>(go,
                    ("poisonAreaIndicator", Warning("Poison")),
                    ("corrosiveAreaIndicator", Warning("Corrosive")),
                    ("slowAreaIndicator", Warning("Slow")));
            }).GetComponent<AreaEffectIndicatorUI>();
        }

        private static T Trigger<T>(Vector3 position) where T : Component
        {
            GameObject trigger = Host.Build(typeof(T).Name, go =>
            {
                go.transform.position = position;
                // isTrigger makes the box report overlaps instead of blocking the player.
                go.AddComponent<BoxCollider>().isTrigger = true;
                go.AddComponent<T>();
            });
            return trigger.GetComponent<T>();
        }

        [Fact]
        public void SlowingGroundSlowsPlayerInsideAndShowsWarningUntilLeft()
        {
            GameRig.Global();
            GameRig.Session();
            AreaEffectIndicatorUI hud = Hud();
            PlayerLogic.Player player = PlayerRig.Build(new Vector3(5f, 0f, 0f));
            var slow = player.GetComponent<StatusReceiverSlow>();
            Trigger<StatusTriggerSlow>(Vector3.zero);
            Engine.Run(2);
            // A player five units away is untouched, and SlowFactor stays at its neutral value of
            // 1.
            Assert.Equal(1f, slow.SlowFactor);

            player.transform.position = Vector3.zero;
            Engine.Run(2);
            // Inside the slowing ground the factor drops to 0.5 and the slow warning shows;
            // leaving again must restore both.
            Assert.Equal(0.5f, slow.SlowFactor);
            Assert.True(Indicator(hud, "slowAreaIndicator").activeSelf);

            player.transform.position = new Vector3(5f, 0f, 0f);
            Engine.Run(2);
            Assert.Equal(1f, slow.SlowFactor);
            Assert.False(Indicator(hud, "slowAreaIndicator").activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void PoisonCloudHurtsPlayerWhileInside()
        {
            GameRig.Global();
            GameRig.Session();
            AreaEffectIndicatorUI hud = Hud();
            PlayerLogic.Player player = PlayerRig.Build(Vector3.zero);
            player.gameObject.AddComponent<StatusReceiverPoison>();
            Engine.Run(2);
            // Health is sampled after two frames with the poison receiver in place but before any
            // cloud exists, so any later loss comes from the cloud.
            float health = PlayerLogic.Player.PlayerHealth.GetHealthRatio();

            StatusTriggerPoison cloud = Trigger<StatusTriggerPoison>(Vector3.zero);
            Engine.Run(30);
            Assert.True(PlayerLogic.Player.PlayerHealth.GetHealthRatio() < health);
            Assert.True(Indicator(hud, "poisonAreaIndicator").activeSelf);

            // The cloud is disabled rather than the player moved, which checks that the warning
            // clears within one step when its source is switched off.
            cloud.enabled = false;
            Engine.Step();
            Assert.False(Indicator(hud, "poisonAreaIndicator").activeSelf);
            AssertNoExceptions();
        }
        [Fact]
        public void CorrosiveGroundWearsThePlayersArmorWhileInside()
        {
            GameRig.Global();
            GameRig.Session();
            AreaEffectIndicatorUI hud = Hud();
            PlayerLogic.Player player = PlayerRig.Build(new Vector3(5f, 0f, 0f));
            player.gameObject.AddComponent<StatusReceiverCorrosion>();
            Trigger<StatusTriggerCorrosion>(Vector3.zero);
            Equipment helmet = Object.Instantiate(Tests.Rooms.RoomsRig.EquipmentPrefab("Helmet", Equipment.EquipmentType.Helmet)).GetComponent<Equipment>();
            Engine.Run(2);
            // Equipping the helmet gives corrosion a piece of armor to wear; its current
            // durability is the baseline for the checks below.
            PlayerLogic.Player.PlayerInventory.Equip(helmet);
            DurabilityStats armor = helmet.DurabilityStats;
            int durability = armor.CurrentDurability;

            player.transform.position = Vector3.zero;
            Engine.Run(10);
            // After ten frames inside, nothing is worn yet but the warning already shows, so the
            // test expects a delay before damage; ten more frames must lower durability.
            Assert.Equal(durability, armor.CurrentDurability);
            Assert.True(Indicator(hud, "corrosiveAreaIndicator").activeSelf);
            Engine.Run(10);
            Assert.True(armor.CurrentDurability < durability);

            player.transform.position = new Vector3(5f, 0f, 0f);
            Engine.Run(2);
            // Durability is read again after leaving so that wear during the exit frames is not
            // counted; thirty more frames outside must leave it unchanged.
            durability = armor.CurrentDurability;
            Engine.Run(30);
            Assert.Equal(durability, armor.CurrentDurability);
            Assert.False(Indicator(hud, "corrosiveAreaIndicator").activeSelf);
            AssertNoExceptions();
        }
    }
}
