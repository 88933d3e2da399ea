/*
 * One enemy's spawn data; ReadXMLFile fills every field from level tables.
 */
namespace Assets.Scripts.Model
{
    public class EnemyModel
    {
        public int State;
        public int Health;
        public int SellCost;
        public int Waypoints;
        public float Speed;
        public float WaitTime;
    }
}
