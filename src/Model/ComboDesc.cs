/*
 * Serializable combo definition with count, weight, effect, value and animation; name is copied
 * from nameEN or nameCN by Languege.RefreshLanguege.
 */
using UnityEngine;
using System;

namespace Model
{
    [Serializable]
    public class ComboDesc : BaseModel
    {
        public int combo;
        public int weight;
        public string name;
        public string nameEN;
        public string nameCN;
        public EffectType effect;
        public float value;
        public string anim;
    }
}
