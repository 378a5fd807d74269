namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    // The settings of an HSC instruction counter, each stored as one word of the HSCInstructionsCIP
    // file. Counter 0 names the two values of each setting by their function, counter 1 names its
    // level setting; a name with no value given takes the next free one.

    /// <summary>Counting range of a counter.</summary>
    public enum CounterType
    {
        CounterTypesLinear,
        Linear
    }

    /// <summary>Unit of the counter's rate.</summary>
    public enum UserUnitMode
    {
        Undefined,
        Hz
    }

    /// <summary>What the Z input's touch probe does.</summary>
    public enum TPMode
    {
        CounterResettable,
        TouchProbeAndCounterReset,
        HighLevelState
    }

    /// <summary>Whether the Z input loads the preset.</summary>
    public enum PresetMode
    {
        UsePreset,
        DoNotUsePreset,
        HighLevelState
    }

    /// <summary>What holding the Z input does.</summary>
    public enum HoldMode
    {
        AllowReset,
        LoadPreset,
        HighLevelState
    }

    /// <summary>Direction input inversion.</summary>
    public enum DinvMode
    {
        DirectionSearch,
        InputReverse,
        HighLevel
    }

    /// <summary>Direction input handling.</summary>
    public enum DinhMode
    {
        CountUp,
        CountDown,
        HighLevel
    }

    /// <summary>Z input polarity.</summary>
    public enum InvertZInputMode
    {
        Low,
        NotInvert
    }

    /// <summary>The Z function of counter 0, stored as its TPMode, PresetMode and HoldMode.</summary>
    public enum ZFunction
    {
        Reset,
        TouchProbeAndReset,
        PresetCounter,
        PresetCounterReset,
        TouchProbeAndPresetCounter,
        TouchProbeReset
    }

    /// <summary>The counting direction of counter 0, stored as its DinhMode and DinvMode.</summary>
    public enum Direction
    {
        Up,
        Down,
        Always_Up,
        Always_Down
    }
}
