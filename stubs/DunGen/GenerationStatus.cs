// Stand-in for DunGen: the generation statuses and post-process phases its events report.
namespace DunGen
{
    public enum GenerationStatus
    {
        NotStarted,
        PreProcessing,
        TileInjection,
        MainPath,
        Branching,
        BranchPruning,
        InstantiatingTiles,
        PostProcessing,
        Complete,
        Failed
    }

    public enum PostProcessPhase
    {
        BeforeBuiltIn,
        AfterBuiltIn
    }

    public delegate void GenerationStatusDelegate(DungeonGenerator generator, GenerationStatus status);
}
