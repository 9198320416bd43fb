using System;
using System.Collections.Generic;

namespace Common.Managers
{
    /// <summary>
    /// Base of plain (non-MonoBehaviour) managers; Get gives one shared instance per manager type.
    /// </summary>
    public class Manager
    {
        private static Dictionary<Type, Manager> managers = new Dictionary<Type, Manager>();

        public static T Get<T>() where T : Manager, new()
        {
            Manager manager;
            if (!managers.TryGetValue(typeof(T), out manager))
            {
                manager = new T();
                managers.Add(typeof(T), manager);
            }
            return (T)manager;
        }
    }
}
