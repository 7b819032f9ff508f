/*
 * Runs each managed item's turn as a PlayMaker state action: items run their TurnUpdate coroutine
 * one at a time in the manager's list order, and the action finishes after the last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.Actor;
using MelmeRa.Manager;

namespace HutongGames.PlayMaker.Actions
{
    public class ItemUpdate : FsmStateAction
    {
        public ItemUpdate()
        {
        }

        public override void OnEnter()
        {
            StartCoroutine(_Update());
        }
    
        IEnumerator _Update()
        {
            ItemManager itemMgr = ItemManager.Instance;

            // 全てのアイテムに対して
            List<ItemBase> items = itemMgr.GetItems();
            foreach (var item in items)
            {
                yield return StartCoroutine(item.TurnUpdate());
                // Adds a 0.3-second pause after each item, so n items add 0.3·n seconds.
                yield return new WaitForSeconds(0.3f);
            }

            Finish();
        }
    }
}
