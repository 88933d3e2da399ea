/*
 * One round: its Wait value and its enemy groups, in file order.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Model
{
    public class RoundModel
    {
        public float WaitTime;
        public List<EnemiesModel> Enemies = new List<EnemiesModel>();
    }
}
