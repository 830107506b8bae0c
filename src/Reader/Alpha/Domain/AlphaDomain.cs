// The domain types of the Alpha reader (filter steps, procedures and their constants) live in this namespace.
namespace Brimerel.MIP.Reader.Alpha.Domain
{
}
