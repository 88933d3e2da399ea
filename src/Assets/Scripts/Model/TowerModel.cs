/*
 * A tower's stats and prices, shared by reference with its arrows and explosions, so an upgrade
 * also reaches shots already in flight.
 */
namespace Assets.Scripts.Model
{
    public class TowerModel
    {
        public float ArrowForce;
        public int Cost;
        public int Damage;
        public int FrozenDamage;
        public float FrozenSpeed;
        public float FrozenTime;
        public int Level;
        public float PosX;
        public float PosY;
        public float Range;
        public float ShootWaitTime;
        public string Stype;
        public int UpdateCost;
        public int UpdateCost2;
    }
}
