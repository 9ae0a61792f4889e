using Xunit;

/// <summary>
/// Tests that run the game in this process share the engine's and the game's static state, so
/// they run one at a time.
/// </summary>
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection
{
}
