/*
 * Empty Unity component with no fields or behaviour.
 */
using UnityEngine;


namespace Generic.Store
{
	public class AppStoreKitEventListener:MonoBehaviour
	{
		
	}
}
