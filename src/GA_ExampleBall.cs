/*
 * Keeps a ball moving at constant speed. It starts mostly downward with a small random sideways
 * tilt, and each frame its velocity is rescaled to Speed, so only its direction ever changes.
 */
using System;
using UnityEngine;

public class GA_ExampleBall : MonoBehaviour
{
    public float Speed = 1f;

	void Start ()
	{ 
        GetComponent<Rigidbody>().velocity = new Vector3((UnityEngine.Random.value * 0.2f) - 0.1f, -1, 0) * Speed;	       	
	}
	
	void Update ()
	{
        GetComponent<Rigidbody>().AddForce(Vector3.down * 0.0001f);
        GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity.normalized * Speed;
	}
}
