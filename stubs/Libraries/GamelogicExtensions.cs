// Stand-in for Gamelogic Extensions' GetRequiredComponent: GetComponent that fails loudly when
// the component is missing.
using System;
using UnityEngine;

namespace Gamelogic.Extensions
{
    public static class ComponentExtensions
    {
        public static T GetRequiredComponent<T>(this Component component) where T : Component
        {
            T found = component.GetComponent<T>();
            if (found == null)
            {
                throw new InvalidOperationException(
                    component.gameObject.name + " has no " + typeof(T).Name + " component.");
            }
            return found;
        }
    }
}
