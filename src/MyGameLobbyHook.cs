/*
 * Overrides the lobby hook's per-player scene-loaded callback with an empty body, so the callback
 * does nothing.
 */
using UnityEngine;
using UnityEngine.Networking;
using MelmeRa.Actor;
using MelmeRa.StateMachine;
using MelmeRa.THStrike;

namespace MelmeRa
{
    public class MyGameLobbyHook : NetworkLobby.LobbyHook
    {

        public override void OnLobbyServerSceneLoadedForPlayer(NetworkLobby.LobbyManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
        {
        }
    }
}
