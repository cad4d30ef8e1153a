/*
 * Row of the strength-part table: display text, effect scales, an hp bonus in percent that
 * GetRealHp adds, price and effect paths.
 */
using UnityEngine;

namespace Jalledex
{
    public class CarStrengthTemplate
    {
        public int templateId;
        public string name;
        public string desc;
        public string iconPath;

        public float groundScale;
        public float itemAttackScale;
        public float goldScale;
        public int hp;


        public int curType;
        public int price;

        public string carEffectPath;
        public string wheelEffectPath;

    }
}
