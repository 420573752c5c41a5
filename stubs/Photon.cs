// Stand-in for Photon PUN, the game's network service, which can't be had here: only whether
// this client is connected and whether it hosts the room, both set by the host part.
namespace Photon.Realtime
{
    public class Player
    {
        public bool IsMasterClient;
    }
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static bool IsConnected;

        public static Photon.Realtime.Player LocalPlayer = new Photon.Realtime.Player();
    }
}
