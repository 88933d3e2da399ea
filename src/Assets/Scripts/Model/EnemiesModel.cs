using System.Collections.Generic;

namespace Assets.Scripts.Model
{
    // One group of enemies within a round, all coming along the same path.
    public class EnemiesModel
    {
        public int Waypoints;
        public float WaitTime;
        public List<EnemyModel> Enemy = new List<EnemyModel>();
    }
}
