/*
 * Gives access to the gimmicks placed under this object: one call destroys every direct child, and
 * the rest return fresh lists of one gimmick type found at any depth below, active objects only.
 */
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.Actor;

namespace MelmeRa.Manager
{
    public class GimmickManager : SingletonMonoBehaviour<GimmickManager>
    {
        public void DestroyAllGimmicks()
        {
            foreach (Transform child in transform)
            {
                // Destroy takes effect at the end of the frame, so destroying children while
                // looping over the transform leaves the loop intact.
                Destroy(child.gameObject);
            }
        }

        public List<GimmickBase> GetGimmicks()
        {
            return new List<GimmickBase>(transform.GetComponentsInChildren<GimmickBase>());
        }

        public List<Warp> GetWarps()
        {
            return new List<Warp>(transform.GetComponentsInChildren<Warp>());
        }

        public List<GravityArea> GetGravityAreas()
        {
            return new List<GravityArea>(transform.GetComponentsInChildren<GravityArea>());
        }

        public List<DamageWall> GetDamageWalls()
        {
            return new List<DamageWall>(transform.GetComponentsInChildren<DamageWall>());
        }

        public List<Block> GetBlocks()
        {
            return new List<Block>(transform.GetComponentsInChildren<Block>());
        }

        public List<Mine> GetMines()
        {
            return new List<Mine>(transform.GetComponentsInChildren<Mine>());
        }
    }
}
