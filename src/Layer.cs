/*
 * Physics layer numbers for Unity layer masks and collision checks; 5 is Unity's built-in UI layer
 * and the rest sit in the user-defined range from 8 up.
 */
namespace Jalledex
{
    /// <summary>
    /// 物理层级命名
    /// </summary>
    public class Layer
    {
        public const int UI = 5;
        public const int CarVisual = 8;
        public const int Car = 9;
        public const int Ground = 10;
        public const int Weapon = 11;
        public const int AirWall = 12;
        public const int GoldMagnet = 13;
        public const int Gold = 14;
        public const int Gear = 15;
        public const int TranslucencyCar = 16;
    }
}
