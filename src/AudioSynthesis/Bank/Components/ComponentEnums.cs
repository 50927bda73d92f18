/*
 * Int-backed enums naming the settings and run states of synthesis components: envelope stages,
 * filter kinds, generator loop phases, interpolation modes, LFO phases, loop modes and waveform
 * sources.
 */
namespace AudioSynthesis.Bank.Components {
    /// <summary>
    /// Stages are numbered in order from Delay 0 to Release 5, with None at 6 after all of them.
    /// </summary>
    public enum EnvelopeStateEnum : int {
        Delay = 0,
        Attack = 1,
        Hold = 2,
        Decay = 3,
        Sustain = 4,
        Release = 5,
        None = 6,
    }

    public enum FilterTypeEnum : int {
        None = 0,
        BiquadLowpass = 1,
        BiquadHighpass = 2,
        OnePoleLowpass = 3,
    }

    public enum GeneratorStateEnum : int {
        PreLoop = 0,
        Loop = 1,
        PostLoop = 2,
        Finished = 3,
    }

    public enum InterpolationEnum : int {
        None = 0,
        Linear = 1,
        Cosine = 2,
        CubicSpline = 3,
    }

    public enum LfoStateEnum : int {
        Delay = 0,
        Sustain = 1,
    }

    public enum LoopModeEnum : int {
        NoLoop = 0,
        OneShot = 1,
        Continuous = 2,
        LoopUntilNoteOff = 3,
    }

    public enum WaveformEnum : int {
        Sine = 0,
        Square = 1,
        Saw = 2,
        Triangle = 3,
        SampleData = 4,
        WhiteNoise = 5,
    }
}
