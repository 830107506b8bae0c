namespace Brimerel.MIP.Reader.Domain
{
    using System;
    using MIP.Platform.Domain;

    /// <summary>
    /// Shaking of the plate.
    /// </summary>
    public class ShakeStep : ProtocolStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShakeStep" /> class.
        /// </summary>
        public ShakeStep()
            : base(StepType.Shake)
        {
        }

        /// <summary>
        /// Gets or sets the amplitude in tenths of a millimetre.
        /// </summary>
        public int? Amplitude { get; set; }

        /// <summary>
        /// Gets or sets the speed in revolutions per minute.
        /// </summary>
        public uint FrequencyRPM { get; set; }

        /// <summary>
        /// Gets or sets the shaking time of a cycle in seconds.
        /// </summary>
        public uint OnTime { get; set; }

        /// <summary>
        /// Gets or sets the pause of a cycle in seconds.
        /// </summary>
        public uint OffTime { get; set; }

        /// <summary>
        /// Gets or sets the shake mode of the instrument.
        /// </summary>
        public uint Mode { get; set; }

        /// <summary>
        /// Gets or sets how long a shake step shakes.
        /// </summary>
        public TimeSpan Duration { get; set; }
    }
}
