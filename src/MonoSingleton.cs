/*
 * Gives each subclass a static Instance that is found with FindObjectOfType on first use and then
 * cached.
 */
using UnityEngine;
namespace Jalledex {
    /// <summary>
    /// MonoBehaviour Singleton for global usage.
    /// 继承此类使用时请在使用Instance前手动将相关组件添加至场景中.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : Component
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so it is searched for again. Null
                // is returned when no active one exists.
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                return instance;
            }
        }
    }
}
