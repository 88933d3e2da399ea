/*
 * Saves the running match to the "wave" PlayerPrefs key as one delimited string and rebuilds it
 * into a WaveModel. The header is map, money, life, wave and a finish flag joined by '-', then
 * '@'. Each object tagged "Bunny" then adds one record of fourteen '_'-separated fields ending in
 * '*'. loadWave splits on the same characters in the same order, so the field order and separators
 * in both methods must change together. The map name must not contain '-' or '@', and no saved
 * field may contain '_' or '*'.
 */
using Assets.Scripts.Model;
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.Util
{
    public class MemeUtil
    {
        public static void saveWave(string map, int money,int life,int wave, int isfinishskill)
        {
            string wavestring = map+"-" + money + "-" + life + "-" + wave + "-"+ isfinishskill +"@";
            GameObject[] objs = GameObject.FindGameObjectsWithTag("Bunny");
            string towerstring = string.Empty;
            for (int i = 0; i < objs.Length; i++)
            {
                // Picks the tower type by a substring of the object name, checking Gun first. An
                // object that matches none keeps the fresh TowerModel and is still saved with its
                // position.
                TowerModel tower = new TowerModel();
                if (objs[i].name.Contains("Gun"))
                    tower = objs[i].GetComponent<Gun>().mTower;
                else if (objs[i].name.Contains("Frozen"))
                    tower = objs[i].GetComponent<Frozen>().mTower;
                else if (objs[i].name.Contains("Nuclear"))
                    tower = objs[i].GetComponent<Nuclear>().mTower;
                else if (objs[i].name.Contains("Sky"))
                    tower = objs[i].GetComponent<Sky>().mTower;
                // The position comes from the scene object and overwrites whatever the model held.
                tower.PosX = objs[i].transform.position.x;
                tower.PosY = objs[i].transform.position.y;
                // Record order is force, cost, damage, frozen damage, frozen speed, frozen time,
                // level, x, y, range, shoot wait, type, upgrade cost, second upgrade cost.
                // loadWave reads indices 0 to 13 in exactly this order.
                towerstring += tower.ArrowForce;
                towerstring += "_";
                towerstring += tower.Cost;
                towerstring += "_";
                towerstring += tower.Damage;
                towerstring += "_";
                towerstring += tower.FrozenDamage;
                towerstring += "_";
                towerstring += tower.FrozenSpeed;
                towerstring += "_";
                towerstring += tower.FrozenTime;
                towerstring += "_";
                towerstring += tower.Level;
                towerstring += "_";
                towerstring += tower.PosX;
                towerstring += "_";
                towerstring += tower.PosY;
                towerstring += "_";
                towerstring += tower.Range;
                towerstring += "_";
                towerstring += tower.ShootWaitTime;
                towerstring += "_";
                towerstring += tower.Stype;
                towerstring += "_";
                towerstring += tower.UpdateCost;
                towerstring += "_";
                towerstring += tower.UpdateCost2;
                towerstring += "*";
            }
            // Replaces any earlier save. With no towers the string is, for example,
            // "train-100-20-5-0@".
            PlayerPrefs.SetString("wave", wavestring + towerstring);
        }
        public static WaveModel loadWave()
        {
            WaveModel wave = new WaveModel();
            // GetString returns an empty string when nothing was saved, which leads to the null
            // return below.
            string wavestring = PlayerPrefs.GetString("wave");
            if (!wavestring.Equals(string.Empty))
            {
                string[] waveinfor = wavestring.Split('@')[0].Split('-');
                wave.Map = waveinfor[0];
                wave.Money = int.Parse(waveinfor[1]);
                wave.Life = int.Parse(waveinfor[2]);
                wave.Wave = int.Parse(waveinfor[3]);
                wave.IsFinish = int.Parse(waveinfor[4]);
                // The part after '@' is empty when no towers were saved, which leaves Towers as
                // WaveModel created it.
                if (!wavestring.Split('@')[1].Equals(string.Empty))
                {
                    string[] towers = wavestring.Split('@')[1].Split('*');
                    // Every record ends in '*', so Split leaves an empty last element, and
                    // stopping at Length - 1 skips it. For example, "a*b*" splits into three
                    // parts, which gives two records.
                    for (int i = 0; i < towers.Length - 1; i++)
                    {
                        TowerModel model = new TowerModel();
                        string[] towerinfor = towers[i].Split('_');
                        model.ArrowForce = float.Parse(towerinfor[0]);
                        model.Cost = int.Parse(towerinfor[1]);
                        model.Damage = int.Parse(towerinfor[2]);
                        model.FrozenDamage = int.Parse(towerinfor[3]);
                        model.FrozenSpeed = float.Parse(towerinfor[4]);
                        model.FrozenTime = float.Parse(towerinfor[5]);
                        model.Level = int.Parse(towerinfor[6]);
                        model.PosX = float.Parse(towerinfor[7]);
                        model.PosY = float.Parse(towerinfor[8]);
                        model.Range = float.Parse(towerinfor[9]);
                        model.ShootWaitTime = float.Parse(towerinfor[10]);
                        model.Stype = towerinfor[11];
                        model.UpdateCost = int.Parse(towerinfor[12]);
                        model.UpdateCost2 = int.Parse(towerinfor[13]);

                        wave.Towers.Add(model);
                    }
                }

                return wave;
            }
            // A null result means no save exists, so callers must check for it before reading
            // fields.
            return null;
        }
    }
}
