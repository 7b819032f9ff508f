/*
 * Serializable player profile whose constructor gives a fresh random GUID, starting currency and
 * four uint seed values.
 */
using UnityEngine;

namespace MelmeRa.THStrike
{
	[System.Serializable]
	public class UserData
	{
		public string userID;
	    public string Name;
	    public int Exp;
	    public int CoinCount;
	    public int GoldCoinCount;
	    public int TeamID;
		public int BoxSize;
		public bool GatyaFlag;
		public string AppVersion;

		// 乱数生成に使うシード値関連.
		public uint RandomX;
		public uint RandomY;
		public uint RandomZ;
		public uint RandomW;

		public UserData()
		{
			userID    = System.Guid.NewGuid().ToString();
			Name      = "User";
			Exp       = 0;
			CoinCount = 1000000;
			GoldCoinCount = 100;
			BoxSize   = 100;
			GatyaFlag = false;
			AppVersion = "1.00";

			// The seed is minute plus second plus month plus millisecond, so it falls between 1
			// and 1129.
			int second = 0;
			System.DateTime d = System.DateTime.Now;
			second += d.Minute;
			second += d.Second;
			second += d.Month;
			second += d.Millisecond;

			System.Random rand = new System.Random(second);
			// Next excludes its upper bound, so draws span -2147483647 to 2147483646; the cast
			// wraps negatives, turning -2147483647 into 2147483649.
			this.RandomX = (uint)rand.Next(-2147483647, int.MaxValue);
			this.RandomY = (uint)rand.Next(-2147483647,int.MaxValue);
			this.RandomZ = (uint)rand.Next(-2147483647,int.MaxValue);
			this.RandomW = (uint)rand.Next(-2147483647,int.MaxValue);
		}
	}
}
