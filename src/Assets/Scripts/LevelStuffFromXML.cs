/*
 * Holds one level's settings: starting money, rounds, two waypoint paths, sky points, tower bases
 * and a tower position. The constructor creates every list empty, so callers can add to them at
 * once; Tower starts at Vector2.zero.
 */
using Assets.Scripts.Model;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts
{
    public class LevelStuffFromXML
    {
        public int InitialMoney;
        public List<RoundModel> Rounds;
        public List<Vector2> Waypoints;
        public List<Vector2> Waypoints2;
        public List<Vector2> Skypoints;
        public List<Vector2> TowerBases;
        public Vector2 Tower;

        public LevelStuffFromXML()
        {
            Waypoints = new List<Vector2>();
            Waypoints2 = new List<Vector2>();
            Skypoints = new List<Vector2>();
            TowerBases = new List<Vector2>();
            Rounds = new List<RoundModel>();
        }
    }
}
