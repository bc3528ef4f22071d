/*
 * Paints the floor red. When an object named Ball hits it, passes that object's position to
 * GA_ExampleHighScore.GameOver and destroys it.
 */
using System;
using UnityEngine;

public class GA_ExampleFloor : MonoBehaviour
{
    void Start()
    {
        GetComponent<Renderer>().material.color = Color.red;
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.name.Equals("Ball"))
        {
            GA_ExampleHighScore.GameOver(collision.transform.position);

            // Destroy ball
            Destroy(collision.gameObject);
        }
    }
}
