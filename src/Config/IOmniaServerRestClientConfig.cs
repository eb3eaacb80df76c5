/*
 * Exposes one setting: the endpoint address string for a REST client.
 */
namespace Braroro.Elvovia.TC.Omnia.NtcipM64Adapter.Config
{
    public interface IOmniaServerRestClientConfig
    {
        string OmniaRestEndpoint { get; }
    }
}
