/*
 * Example score keeper of the GameAnalytics sample scene: the score is the time the ball stayed in
 * play. GameOver sends it as the "GameOver" design event at the ball's last position and starts
 * a new round.
 */
using UnityEngine;

public class GA_ExampleHighScore : MonoBehaviour
{
    private static float g_StartTime = 0f;

    void Start()
    {
        g_StartTime = Time.time;
    }

    public static void GameOver(Vector3 position)
    {
        GA.API.Design.NewEvent("GameOver", Time.time - g_StartTime, position);
        g_StartTime = Time.time;
    }
}
