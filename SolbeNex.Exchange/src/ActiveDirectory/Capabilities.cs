/*
 * Internal enumeration of optional capabilities, where zero means no capability is present.
 */
namespace SolbeNex.Exchange.ActiveDirectory
{
    internal enum Capabilities
    {
        None = 0,
        WebDavReplication = 1,
    }
}
