namespace Brimerel.MIP.Reader.Instrument
{
    using System.Collections.Generic;
    using MIP.Platform.Domain;

    /// <summary>
    /// A protocol step as the instrument runs it: its commands, and the handling of their replies.
    /// </summary>
    public interface IExecutableStep
    {
        /// <summary>
        /// Gets the commands of the step, in the order to send them.
        /// </summary>
        /// <returns>The commands.</returns>
        IEnumerable<ICommandInformation> GetCommands();

        /// <summary>
        /// Handles a reply to one of the commands; a measure reply sets the response's MeasurementData.
        /// </summary>
        /// <param name="response">The reply.</param>
        /// <returns><c>true</c> if the reply carried data of the step.</returns>
        bool HandleReply(IResponse response);
    }
}
