/*
 * Small helpers for lists of scene objects, sprite lookup by name, sprite transparency and picking
 * a tagged object from 2D raycast hits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Util
{
    public class ValriroUtil
    {
        public static bool isListDisable(List<GameObject> objs)
        {
            // Returns true when no object in the list is active, and also for an empty list.
            bool isdisable = true;
            if (objs.Where(x => x.activeSelf == true).Count() > 0)
                isdisable = false;

            return isdisable;
        }
        public static List<GameObject> getListActive(List<GameObject> objs)
        {
            return objs.Where(x => x.activeSelf == true).ToList();
        }

        public static Sprite getSpritePath(string path,string name)
        {
            // Loads every sprite under the Resources path and returns the first whose name matches
            // exactly. If none matches, it returns the empty Sprite created up front.
            Sprite[] Sprites = Resources.LoadAll<Sprite>(path);
            Sprite obj = new Sprite();
            for (int i = 0; i < Sprites.Length; i++)
            {
                if (Sprites[i].name.Equals(name))
                {
                    obj = Sprites[i];
                    break;
                }
            }
            return obj;
        }

        public static void visibleSprite(Transform img, float a)
        {
            // Only alpha changes. Color is a struct, so it is copied out, edited and written back.
            // img must have a SpriteRenderer.
            Color color = img.GetComponent<SpriteRenderer>().color;
            color.a = a;
            img.GetComponent<SpriteRenderer>().color = color;
        }
        public static Transform getRayCastObj(RaycastHit2D[] hits, string tag)
        {
            // Returns the first hit, in array order, whose tag matches. An empty array, a null
            // first collider or no match gives null.
            if (hits.Length > 0 && hits[0].collider != null)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i].transform.tag.Equals(tag))
                    {
                        return hits[i].transform;
                    }
                }
            }
            return null;
        }
    }
}
