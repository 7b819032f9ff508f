/*
 * Turns on bit 0 of a Flag32 keyed by plain int, then logs the state of each of its 32 bits.
 */
using UnityEngine;

using MelmeRa.FlagMgr;

public class FlagTest : MonoBehaviour
{
    public enum TestFlags
    {
        None,
        Attack,
        Flee,
        Stroll,
        MAX_FLAGS
    }

	// Use this for initialization
	void Start ()
	{
	    Flag32<int> testFlag = new Flag32<int>();
        testFlag.FlagOn(0);
        // Expected output is "Flag On : 0" followed by "Flag Off" lines for 1 through 31.
        for (int i = 0; i < 32; ++i)
        {
            if (testFlag.HasFlag(i))
            {
                Debug.Log("Flag On : " +  i.ToString());
                
            }
            else
            {
                Debug.Log("Flag Off : " + i.ToString());
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
