namespace Brimerel.MIP.Reader.Domain
{
    using MIP.Platform.Domain;

    /// <summary>
    /// A pause in which the instrument shows a message and waits for the user to go on.
    /// </summary>
    public class UserInteractionStep : ProtocolStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserInteractionStep" /> class.
        /// </summary>
        public UserInteractionStep()
            : base(StepType.UserInteraction)
        {
        }

        /// <summary>
        /// Gets or sets the message for the user.
        /// </summary>
        public string Message { get; set; }
    }
}
