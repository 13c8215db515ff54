/*
 * Computes sample-count offsets that align a signal resampled by an integer ratio with the target
 * frequency's sample grid. GetSampleCountBeforeTime counts grid samples up to a time. The leading
 * and trailing methods compare that count at the target rate with the count implied by applying
 * the ratio, which the private ratio methods validate and return.
 */
using System;

namespace BeldeVel.Core.NETStandard.Helpers;

/// <summary>
/// Provides helper methods for calculating sample counts.
/// </summary>
public class SampleCountHelpers
{
    /// <summary>
    /// Rounds time * frequency up unless HHEquals finds it equal to its floor, e.g. frequency 10
    /// and time 0.25 give 2.5, so 3.
    /// </summary>
    public static int GetSampleCountBeforeTime(int frequency, double time)
    {
        double sampleCount = time * frequency;
        if (DoubleHelpers.HHEquals(sampleCount, Math.Floor(sampleCount))) { return (int)sampleCount; }
        return (int)Math.Ceiling(sampleCount);
    }

    /// <summary>
    /// E.g. original 10, upsample 40, start 0.25: ratio 4, the 3 original samples expand to 12,
    /// while 10 upsampled samples precede the start, so 2 is returned.
    /// </summary>
    public static int GetLeadingSampleCount(int originalFrequency, int upSampleFrequency, double startTime)
    {
        int ratio = GetUpSampleRatio(originalFrequency, upSampleFrequency);
        int originalSampleCount = GetSampleCountBeforeTime(originalFrequency, startTime);
        int upSampleCount = GetSampleCountBeforeTime(upSampleFrequency, startTime);

        // The number of samples that will be created when upsampling
        int upsampledSamplesCount = originalSampleCount * ratio;

        return upsampledSamplesCount - upSampleCount;
    }

    /// <summary>
    /// E.g. original 40, downsample 10, start 0.25: ratio 4, the 3 downsampled samples account for
    /// 12 originals, of which 10 precede the start, giving 2.
    /// </summary>
    public static int GetLeadingSamplesToSkip(int originalFrequency, int downSampleFrequency, double startTime)
    {
        int ratio = GetDownSampleRatio(originalFrequency, downSampleFrequency);
        int downsampledSampleCount = GetSampleCountBeforeTime(downSampleFrequency, startTime);
        int originalSampleCount = GetSampleCountBeforeTime(originalFrequency, startTime);

        // The number of samples that will be created when downsampling
        int expectedCount = downsampledSampleCount * ratio;

        return expectedCount - originalSampleCount;
    }

    /// <summary>
    /// n original samples span n - 1 intervals of ratio steps plus the final point. E.g. original
    /// 10, upsample 40, end 0.25: (3 - 1) * 4 + 1 = 9 against 10 upsampled samples, so 1.
    /// </summary>
    public static int GetTrailingSampleCount(int originalFrequency, int upSampleFrequency, double endTime)
    {
        int ratio = GetUpSampleRatio(originalFrequency, upSampleFrequency);
        int originalSampleCount = GetSampleCountBeforeTime(originalFrequency, endTime);
        int upSampleCount = GetSampleCountBeforeTime(upSampleFrequency, endTime);

        // The number of samples that will be required to hold the contents of the upsampled signal
        int expectedCount = (originalSampleCount - 1) * ratio + 1;

        return upSampleCount - expectedCount;
    }

    /// <summary>
    /// Throws unless both frequencies are positive and the upsample frequency is a whole multiple
    /// of the original, so the ratio is an integer of at least 1.
    /// </summary>
    private static int GetUpSampleRatio(int originalFrequency, int upSampleFrequency)
    {
        if (upSampleFrequency <= 0) { throw new ArgumentOutOfRangeException("upSampleFrequency must be greater than 0"); }
        if (originalFrequency <= 0) { throw new ArgumentOutOfRangeException("originalFrequency must be greater than 0"); }
        if (upSampleFrequency < originalFrequency) { throw new ArgumentException("upSampleFrequency must be greater than or equal to originalFrequency"); }
        if (upSampleFrequency % originalFrequency != 0) { throw new ArgumentException("upSampleFrequency must be an integer multiple of originalFrequency"); }

        return upSampleFrequency / originalFrequency;
    }

    /// <summary>
    /// Throws unless both frequencies are positive and the original is a whole multiple of the
    /// downsample frequency.
    /// </summary>
    private static int GetDownSampleRatio(int originalFrequency, int downSampleFrequency)
    {
        if (downSampleFrequency <= 0) { throw new ArgumentOutOfRangeException("downSampleFrequency must be greater than 0"); }
        if (originalFrequency <= 0) { throw new ArgumentOutOfRangeException("originalFrequency must be greater than 0"); }
        if (downSampleFrequency > originalFrequency) { throw new ArgumentException("downSampleFrequency must be less than or equal to originalFrequency"); }
        if (originalFrequency % downSampleFrequency != 0) { throw new ArgumentException("originalFrequency must be an integer multiple of downSampleFrequency"); }

        return originalFrequency / downSampleFrequency;
    }
}
