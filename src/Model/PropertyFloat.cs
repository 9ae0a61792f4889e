/*
 * Models a float stat built from an initial value plus flat and percentage buffs and debuffs, each
 * of which can be undone by passing the same argument with rollback or to the matching Cancel
 * method. Modifier methods only change the four factors and set dirty; the Current getter
 * recomputes the value on its next read. Implicit conversions and arithmetic operators let the
 * object stand in for a float, always read through Current. BaseModel gives models an integer Id.
 */
using UnityEngine;
using Model;

namespace Model
{
    /// <summary>
    /// 属性类（带缓存）
    /// </summary>
    [System.Serializable]
    public class PropertyFloat
    {
        /// <summary>
        /// Cached result of the formula; read it through Current so pending modifiers are applied.
        /// </summary>
        public float current;
        public float initial;
        
        public float enhanceRate; //属性增益倍率
        public float enhanceValue; //属性增益数值
        
        public float weakenValue; //属性折减数值
        public float weakenRate; //属性折减倍率
        
        /// <summary>
        /// Set by every modifier method and cleared only by the Current getter after it recomputes.
        /// </summary>
        public bool dirty;
        
        /// <summary>
        /// Initial stays 0 with neutral factors, so Current is 0.
        /// </summary>
        public PropertyFloat ()
        {
            Clear ();
        }
        
        /// <summary>
        /// Initial must be set before Clear, which computes current from it; new PropertyFloat(10)
        /// gives current 10.
        /// </summary>
        public PropertyFloat (float a)
        {
            initial = a;
            Clear ();
        }

        public float Current
        {
            get
            {
                if (dirty)
                {
                    UpdateCurrent ();
                    dirty = false;
                }
                return current;
            }
        }

        public string ToDescription ()
        {
            // An unmodified value prints plainly; otherwise the bonus shows in green, e.g. initial
            // 10 and Current 15 give "10<color=green> +5</color>".
            if (Current == initial) {
                return initial.ToString ();
            }
            return string.Format ("{0:0}<color=green> +{1:0}</color>", initial, Current - initial);
        }
        
        public void UpdateCurrent ()
        {
            // Multipliers wrap the flat terms: initial 10, enhanceRate 1.2, enhanceValue 3,
            // weakenValue 1, weakenRate 0.5 give (12 + 3 - 1) * 0.5 = 7.
            current = (initial * enhanceRate + enhanceValue - weakenValue) * weakenRate;
        }
        
        /// <summary>
        /// Resets all four factors to neutral and recomputes current at once; dirty is left as it
        /// was.
        /// </summary>
        public void Clear ()
        {
            enhanceRate = 1;
            enhanceValue = 0;
            weakenValue = 0;
            weakenRate = 1;
            UpdateCurrent ();
        }

        public int IntValue
        {
            get
            {
                // Reading this also triggers the lazy recompute through Current.
                return Utils.RoundToInt (Current);
            }
        }


        /// <summary>
        /// 增加额外固定数值
        /// </summary>
        public void Add (float value, bool isRollback = false)
        {
            if (isRollback) {
                enhanceValue -= value;
            } else {
                enhanceValue += value;
            }
            dirty = true;
        }

        
        /// <summary>
        /// 属性增幅增加倍率
        /// </summary>
        public void Plus (float rate, bool isRollback = false)
        {
            if (isRollback) {
                // Rollback divides by the same factor it multiplied by; rates compound, so two
                // Plus(0.2) give 1.44, not 1.4, and two rollbacks return to 1.
                enhanceRate /= 1 + rate;
            } else {
                enhanceRate *= 1 + rate;            
            }
            dirty = true;
        }

        /// <summary>
        /// 属性折减增加固定数
        /// </summary>
        public void Subtract (float value, bool isRollback = false)
        {
            if (isRollback) {
                weakenValue -= value;
            } else {
                weakenValue += value;
            }
            dirty = true;
        }

        /// <summary>
        /// 属性折减增加倍率
        /// </summary>
        public void Divide (float rate, bool isRollback = false)
        {
            if (isRollback) {
                weakenRate /= 1 - rate;
            } else {
                // A rate of 0.25 multiplies weakenRate by 0.75, cutting the final value by a
                // quarter.
                weakenRate *= 1 - rate;            
            }
            dirty = true;
        }
        
        
        /// <summary>
        /// 属性增幅增加倍率 并且 增加额外固定数值
        /// </summary>
        public void Enhance (float rate, float value)
        {
            // The rate only touches the multiplier when non-zero; the flat value is always added.
            if (rate != 0) {
                enhanceRate *= 1 + rate;
            }
            enhanceValue += value;
            dirty = true;
        }
        
        /// <summary>
        /// 取消 属性增幅增加倍率  以及 增加额外固定数值
        /// </summary>
        public void CancelEnhance (float rate, float value)
        {
            // Mirrors Enhance, so calling it with the same arguments restores both factors.
            if (rate != 0) {
                enhanceRate /= 1 + rate;
            }
            enhanceValue -= value;
            dirty = true;
        }
        
        /// <summary>
        /// 属性折减增加倍率 并且 属性折减增加固定数
        /// </summary>
        public void Reduce (float rate, float value)
        {
            if (rate != 0) {
                weakenRate *= 1 - rate;
            }
            weakenValue += value;
            dirty = true;
        }
        
        /// <summary>
        /// 取消 属性折减增加倍率 以及 属性折减增加固定数
        /// </summary>
        public void CancelReduce (float rate, float value)
        {
            if (rate != 0) {
                weakenRate /= 1 - rate;
            }
            weakenValue -= value;
            dirty = true;
        }

        #region 运算符
        
        /// <summary>
        /// Reads Current, so pending changes are applied before conversion.
        /// </summary>
        public static implicit operator float (PropertyFloat v)
        {
            return v.Current;
        }
        
        /// <summary>
        /// Assigning a float creates a new object with neutral modifiers, dropping any held by the
        /// one it replaces.
        /// </summary>
        public static implicit operator PropertyFloat (float v)
        {
            return new PropertyFloat (v);
        }
        
        /// <summary>
        /// Operators return plain floats and leave the object unchanged.
        /// </summary>
        public static float operator + (PropertyFloat a, float b)
        {
            return a.Current + b;
        }

        public static float operator - (PropertyFloat a, float b)
        {
            return a.Current - b;
        }

        public static float operator * (PropertyFloat a, float b)
        {
            return a.Current * b;
        }

        public static float operator / (PropertyFloat a, float b)
        {
            return a.Current / b;
        }

        #endregion
    }


    [System.Serializable]
    public class BaseModel
    {
        public int Id;
    }
}
