/*
 * Describes a sound file by its file name and playback duration.
 */
using System;

namespace BeldeVel.Core.NETStandard.Services;

public class SoundFile
{
    public string Filename { get; set; }

    public TimeSpan Duration { get; set; }
}
