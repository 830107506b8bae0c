using Brimerel.MIP.Platform.Domain.Resources;

namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Makes the text of an error, warning or status code of an instrument.
    /// </summary>
    public class ErrorProvider
    {
        /// <summary>
        /// Gets the text of a code.
        /// </summary>
        /// <param name="errorCode">Code.</param>
        /// <param name="isError">The code is an error.</param>
        /// <param name="isWarning">The code is a warning.</param>
        /// <param name="instrumentIdentifier">Identifier of the instrument kind, named in the prefix.</param>
        /// <param name="serialNumber">Serial number, named in the prefix.</param>
        /// <param name="prefix">Start the text with the instrument.</param>
        /// <param name="additionalText">Text appended after a space unless empty.</param>
        /// <returns>The text.</returns>
        public string GetErrorMessage(int errorCode, bool isError, bool isWarning, string instrumentIdentifier, string serialNumber, bool prefix, string additionalText)
        {
            var text = string.Format(isError ? Platform_Domain.ErrorProvider_Error : isWarning ? Platform_Domain.ErrorProvider_Warning : Platform_Domain.ErrorProvider_Status, errorCode);
            if (!string.IsNullOrEmpty(additionalText))
            {
                text += " " + additionalText;
            }
            return prefix ? string.Format(Platform_Domain.ErrorProvider_Prefix, instrumentIdentifier, serialNumber) + text : text;
        }
    }
}
