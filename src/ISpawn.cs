using System;

/// <summary>
/// Something that spawns on call (SpawnGameObject, SpawnMinion, SpawnProjectile). SpawnEvent is
/// raised only when Spawn is called with fireEvent, so an echoed spawn does not echo again.
/// </summary>
public interface ISpawn
{
    event Action<ISpawn> SpawnEvent;

    void Spawn(bool fireEvent);
}
