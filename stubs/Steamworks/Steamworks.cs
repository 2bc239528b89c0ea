// Stand-in for the Steamworks.NET types the scripts declare, written for this project. Nothing calls Steam.
namespace Steamworks
{
    public class Callback<T> { }

    public struct UserStatsReceived_t { }
}
