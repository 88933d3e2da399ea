/*
 * Reads a level file of Resources/Levels. Points are written "x,y" and separated by blanks. A Group
 * lists its enemies as "state[:wait[:path]][*count]": wait is the seconds after the previous enemy
 * (the Group's Gap when left out), path as in EnemiesModel.Waypoints (the Group's when left out),
 * count repeats the enemy. A Round's Health and Pay scale the Constants.Enemy_* tables.
 */
using Assets.Scripts.Model;
using Assets.Scripts.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Holds no state, so every call to ReadXMLFile loads and parses the level asset again.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Fills the level in file order: money, house point, both walking paths, the sky path, the
        /// tower bases, then each Round with its Groups. The explicit XAttribute casts throw when a
        /// required attribute (Money, a Round's Wait, Health or Pay, a Group's Path or Wait) is
        /// missing. A missing House gives a null string, and Point then fails on it. Float casts of
        /// attributes go through XmlConvert, so like Number they read "0.5" the same in every
        /// locale.
        /// </summary>
        public static LevelStuffFromXML ReadXMLFile()
        {
            LevelStuffFromXML level = new LevelStuffFromXML();
            XElement root = XDocument.Parse(Resources.Load<TextAsset>("Levels/" + Global.Map).text).Root;
            level.InitialMoney = (int)root.Attribute("Money");
            level.Tower = Point((string)root.Attribute("House"));
            level.Waypoints = Points(root.Element("Way"));
            level.Waypoints2 = Points(root.Element("Way2"));
            level.Skypoints = Points(root.Element("Sky"));
            level.TowerBases = Points(root.Element("Bases"));
            foreach (XElement roundElement in root.Elements("Round"))
            {
                RoundModel round = new RoundModel();
                round.WaitTime = (float)roundElement.Attribute("Wait");
                // Multipliers for the table values; for example, a table health of 100 with Health
                // 1.25 gives 125.
                float health = (float)roundElement.Attribute("Health");
                float pay = (float)roundElement.Attribute("Pay");
                foreach (XElement groupElement in roundElement.Elements("Group"))
                {
                    EnemiesModel group = new EnemiesModel();
                    group.Waypoints = (int)groupElement.Attribute("Path");
                    group.WaitTime = (float)groupElement.Attribute("Wait");
                    // Entries are separated by any whitespace, so one Group may spread its enemies
                    // over several lines.
                    foreach (string entry in Split(groupElement.Value))
                    {
                        // For example, "3:0.5:2*4" gives the parts "3:0.5:2" and "4", then the
                        // fields 3, 0.5 and 2. That makes four enemies of state 3, each 0.5 s
                        // apart, on path 2.
                        string[] enemyAndCount = entry.Split('*');
                        string[] fields = enemyAndCount[0].Split(':');
                        // A count of zero or below adds nothing. A count that is not a number
                        // makes int.Parse throw.
                        for (int i = enemyAndCount.Length > 1 ? int.Parse(enemyAndCount[1]) : 1; i > 0; i--)
                        {
                            EnemyModel enemy = new EnemyModel();
                            // State indexes the Constants tables below, so it must be a position
                            // those tables hold.
                            enemy.State = int.Parse(fields[0]);
                            // Gap is read only for entries that give no wait, so a Group whose
                            // entries all give one may leave Gap out.
                            enemy.WaitTime = fields.Length > 1 ? Number(fields[1]) : (float)groupElement.Attribute("Gap");
                            enemy.Waypoints = fields.Length > 2 ? int.Parse(fields[2]) : group.Waypoints;
                            enemy.Speed = Constants.Enemy_Speed[enemy.State];
                            // The product is truncated toward zero, so 33 × 1.5 = 49.5 becomes 49.
                            enemy.Health = (int)(Constants.Enemy_Heart[enemy.State] * health);
                            // Every enemy pays at least 1; for example, a cost of 3 with Pay 0.2
                            // gives 0.6, which truncates to 0 and is raised to 1.
                            enemy.SellCost = Math.Max(1, (int)(Constants.Enemy_Cost[enemy.State] * pay));
                            group.Enemy.Add(enemy);
                        }
                    }
                    round.Enemies.Add(group);
                }
                level.Rounds.Add(round);
            }
            return level;
        }

        // A missing element (no second path) gives no points.
        private static List<Vector2> Points(XElement e)
        {
            List<Vector2> points = new List<Vector2>();
            if (e != null)
            {
                foreach (string p in Split(e.Value))
                {
                    points.Add(Point(p));
                }
            }
            return points;
        }

        private static Vector2 Point(string p)
        {
            // Text without a comma makes xy[1] throw; anything after a second comma is ignored.
            string[] xy = p.Split(',');
            return new Vector2(Number(xy[0]), Number(xy[1]));
        }

        private static string[] Split(string text)
        {
            // A null separator splits on any whitespace, including tabs and newlines, and runs of
            // blanks give no empty entries: "1,2   3,4\n" becomes "1,2" and "3,4".
            return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        private static float Number(string s)
        {
            // Invariant culture keeps "0.5" from failing on a device whose locale writes decimals
            // with a comma.
            return float.Parse(s, CultureInfo.InvariantCulture);
        }
    }
}
