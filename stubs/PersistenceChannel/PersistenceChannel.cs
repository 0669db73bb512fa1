// Stand-in for the PersistenceChannel of Microsoft.ApplicationInsights.PersistenceChannel, a package NuGet does not serve here:
// it keeps nothing on disk and hands the serialising and sending on to the SDK's own InMemoryChannel.
namespace Microsoft.ApplicationInsights.Channel
{
    public class PersistenceChannel : InMemoryChannel
    {
    }
}
