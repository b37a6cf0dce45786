using System.Collections.Generic;
using UnityEngine;

namespace NorvelixLibrary
{
    /// <summary>
    /// An object whose scenes are states; it is told when the state changes.
    /// </summary>
    public interface IStateObject
    {
        void OnChangeState(State state);
    }

    /// <summary>
    /// One state of a StateManager, added as a component beside it.
    /// </summary>
    public class State : MonoBehaviour
    {
    }

    /// <summary>
    /// Keeps the states of its object in the order they were added.
    /// </summary>
    public class StateManager : MonoBehaviour
    {
        private List<State> states = new List<State>();

        public void AddState(State state)
        {
            states.Add(state);
        }
    }
}
