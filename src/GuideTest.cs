/*
 * Offers ButtonClick and StartGuide hooks whose bodies do nothing.
 */
using UnityEngine;

public class GuideTest : MonoBehaviour
{
    public void ButtonClick(string nextStep)
    {

    }

    public void StartGuide()
    {

    }
}
