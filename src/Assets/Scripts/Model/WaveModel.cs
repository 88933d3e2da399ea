using System.Collections.Generic;

namespace Assets.Scripts.Model
{
    // A saved game: see MemeUtil.saveWave and loadWave.
    public class WaveModel
    {
        public string Map;
        public int Money;
        public int Life;
        public int Wave;
        public int IsFinish;
        public List<TowerModel> Towers = new List<TowerModel>();
    }
}
