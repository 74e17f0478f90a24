namespace Stopwatch.ViewModels
{
    /// <summary>
    /// TRV2007: SimpleStopwatch, TRV2010: AdvancedStopwatch, CUSTOM: PalataStopwatch,
    /// Sim: none, Test: FakeStopwatch.
    /// </summary>
    public enum StopwatchType
    {
        TRV2007,
        TRV2010,
        CUSTOM,
        Sim,
        Test
    }
}
