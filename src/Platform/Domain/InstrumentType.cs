namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Kind of an instrument.
    /// </summary>
    public class InstrumentType
    {
        /// <summary>
        /// Creates the kind with its identifier and name.
        /// </summary>
        public InstrumentType(string identifier, string name)
        {
            Identifier = identifier;
            Name = name;
        }

        /// <summary>Identifier of the kind.</summary>
        public string Identifier { get; }

        /// <summary>Display name of the kind.</summary>
        public string Name { get; }
    }
}
