/*
 * Serializable mission progress entry; its constructor sets every field to zero or false.
 */
namespace MelmeRa.THStrike
{
    [System.Serializable]
    public class MissionState{

        public int  ID;
        public bool clearFlag;
        public int  value1;
        public int  value2;
      
        public MissionState()
        {
            this.ID  = 0;
            this.clearFlag = false;
            this.value1 = 0;
            this.value2 = 0;
        }
    }
}
