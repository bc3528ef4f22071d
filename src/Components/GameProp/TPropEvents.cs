/*
 * Generic UnityEvent types for item callbacks with one or two arguments; only the one-argument
 * type is marked Serializable.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Components.GameProp
{
    [System.Serializable]
	public class TPropEvents<T> : UnityEvent<T>
	{ }

    public class TPropEvents<T0, T1> : UnityEvent<T0, T1>
	{ }
}    
