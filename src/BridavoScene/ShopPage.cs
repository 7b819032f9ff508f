/*
 * Shop page whose box extension handler spawns the box extension prefab as a new object.
 */
using UnityEngine;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoScene
{
    public class ShopPage : PageBase
    {
        [SerializeField] private GameObject m_boxExtensionPrefab;
        [SerializeField] private GameObject m_dialogPrefab;

        public void OnExtensionBox()
        {
            Instantiate(m_boxExtensionPrefab);
        }
    }
}
