/*
 * Carries the hurtbox, hitbox and hit data of one hit.
 */
using System;

namespace HitDetection
{
	public class ProcessHitDataEventArgs : EventArgs
    {
        public Hitbox Hitbox;
        public Hurtbox Hurtbox;
        public HitData HitData;
    }
}
