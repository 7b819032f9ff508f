/*
 * A hook LobbyManager calls when a player's game scene loads; it does nothing by default.
 */
using UnityEngine;

namespace MelmeRa.NetworkLobby
{
    public abstract class LobbyHook : MonoBehaviour
    {
        public virtual void OnLobbyServerSceneLoadedForPlayer(LobbyManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
        {
        }
    }
}
