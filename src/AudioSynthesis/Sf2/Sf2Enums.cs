/*
 * SoundFont 2 modulator source and transform options as integer codes.
 */
namespace AudioSynthesis.Sf2 {
    public enum DirectionEnum : int {
        MinToMax = 0,
        MaxToMin = 1,
    }

    public enum PolarityEnum : int {
        Unipolar = 0,
        Bipolar = 1,
    }

    public enum SourceTypeEnum : int {
        Linear = 0,
        Concave = 1,
        Convex = 2,
        Switch = 3,
    }

    /// <summary>
    /// Codes follow the SoundFont 2 transform field, where absolute value is 2.
    /// </summary>
    public enum TransformEnum : int {
        Linear = 0,
        AbsoluteValue = 2,
    }
}
