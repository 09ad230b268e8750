using System;
using Xunit;

// The mod's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in the example host's scene and frames, and leaves the mod's state as a new game has it.
/// </summary>
public abstract class HostTest : IDisposable
{
    protected readonly Host host = new Host();

    protected void Seconds(float seconds) => host.Run((int)(seconds * Host.FramesPerSecond));

    public void Dispose()
    {
        host.Finish();
        PauseMenu.GameIsPaused = false;
        host.Run(40); // the arm, speed and bump cooldowns run out
    }
}
