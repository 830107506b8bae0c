using System;
using System.Collections.Generic;

namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// The instrument kinds known to the platform.
    /// </summary>
    public static class InstrumentIdentification
    {
        /// <summary>Identifier of the Alpha multimode reader.</summary>
        public const string VARIOSKAN_LUX_ID = "AlphaMultimodeReader";

        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>
        {
            { VARIOSKAN_LUX_ID, "Alpha multimode reader" }
        };

        /// <summary>
        /// Gets the kind of the given identifier.
        /// </summary>
        /// <param name="instrumentId">Identifier of the kind.</param>
        /// <returns>The kind.</returns>
        /// <exception cref="ArgumentException">The identifier is unknown.</exception>
        public static InstrumentType GetInstrumentType(string instrumentId)
        {
            string name;
            if (!Names.TryGetValue(instrumentId, out name))
            {
                throw new ArgumentException("Unknown instrument " + instrumentId, "instrumentId");
            }
            return new InstrumentType(instrumentId, name);
        }
    }
}
