using ChallengeOrbs;
using HitDetection;
using PlayerActionLogic;
using PlayerLogic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Hits
{
    public class DamageRuleTests : GameTest
    {
        private readonly ITestOutputHelper o;
        private PlayerLogic.Player player;
        private PlayerHealth health;

        public DamageRuleTests(ITestOutputHelper o)
        {
            this.o = o;
            GameRig.Global();
            GameRig.Session();
            player = PlayerRig.Build();
            PlayerRig.Body(player);
            health = player.GetComponent<PlayerHealth>();
            Engine.Run(5);
        }

        private int Claw(int damage, float force = 1f)
        {
            HitboxActivator claw = HitRig.Attacker("Claw", damage);
            HitData hitData = claw.HitData;
            hitData.Force = force;
            claw.HitData = hitData;
            claw.SetHitSource(HitSource.Enemy, "Ghoul(Clone)");
            int dealt = -1;
            PlayerLogic.Player.Transform.GetComponent<Hurtbox>().ConfirmHitEvent += (c, h, d) => { dealt = d.Damage; o.WriteLine("blocked " + d.Blocked + " ratio " + d.DurabilityRatio + " dmg " + d.Damage + " " + h.name); };
            PlayerLogic.Player.Transform.GetComponent<Hurtbox>().ProcessHitDataEvent += a => o.WriteLine("process " + a.HitData.Damage);
            claw.enabled = true;
            HitRig.Sweep(claw.GetComponentInChildren<Hitbox>());
            return dealt;
        }

        [Fact]
        public void Scratch()
        {
            PlayerRig.Action("Player/EquipUnarmed").Press();
            Engine.Run(2);
            PlayerRig.Action("Player/EquipUnarmed").Release();
            Engine.Run(60);
            o.WriteLine("equipped " + PlayerWeaponController.EquippedWeaponContainer.Equipped);
            PlayerRig.Action("Player/Block").Press();
            Engine.Run(40);
            o.WriteLine("blocking " + PlayerActionController.InAction<PlayerActionBlock>());
            o.WriteLine("def " + PlayerLogic.Player.PlayerStats.DefenseTotal + " dr " + MathFormulas.GetDamageReduction(PlayerLogic.Player.PlayerStats.DefenseTotal) + " lvl " + GameSession.CurrentOverallLevel);
            o.WriteLine("meter " + Host.Get<float>(player.GetComponent<PlayerGuard>(), "currentGuardMeter") + " last " + Host.Get<float>(player.GetComponent<PlayerGuard>(), "lastGuardMeter"));
            var hd = HitData.Default; hd.Damage = 60; hd.Source = HitSource.Enemy;
            o.WriteLine("take " + player.GetComponent<PlayerHitReceiver>().TakeDamage(hd));
            o.WriteLine("def " + PlayerLogic.Player.PlayerStats.DefenseTotal + " hasfists " + PlayerLogic.Player.HasPerkType(PerkDataEquip.EquipPerkType.FistsOfSteel));
            int d = Claw(60, 1f);
            o.WriteLine("meter " + Host.Get<float>(player.GetComponent<PlayerGuard>(), "currentGuardMeter"));
            o.WriteLine("dealt " + d + " ratio " + health.GetHealthRatio());
            for (int seed = 0; seed < 400; seed++) { Random.InitState(seed); int r = Random.Range(1, 101); if (r == 24 || r == 25) o.WriteLine("seed " + seed + " " + r); }
            foreach (var e in Debug.Exceptions) o.WriteLine(e.ToString());
        }
    }
}
