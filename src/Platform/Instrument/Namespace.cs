// Declares the platform instrument namespace that the TRF filter step imports.
namespace Brimerel.MIP.Platform.Instrument
{
}
