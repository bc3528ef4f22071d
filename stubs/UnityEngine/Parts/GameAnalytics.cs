// Stand-in of the GameAnalytics Unity SDK (GA.API.Design/Business, GA_User): each event is recorded
// as a line in UnityRuntime.Log ("GA: Design <name> <value>") instead of being sent.
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Writes each design or business event as one UnityRuntime.Log line, with numbers in invariant
/// culture and any position after "at"; nothing reaches GameAnalytics servers, unlike the real SDK,
/// which submits events there.
/// </summary>
public static class GA
{
    public static class API
    {
        public static class Design
        {
            public static void NewEvent(string eventName)
            {
                UnityRuntime.Log("GA: Design " + eventName);
            }

            public static void NewEvent(string eventName, float eventValue)
            {
                UnityRuntime.Log("GA: Design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
            }

            public static void NewEvent(string eventName, Vector3 trackPosition)
            {
                UnityRuntime.Log("GA: Design " + eventName + " at " + trackPosition);
            }

            public static void NewEvent(string eventName, float eventValue, Vector3 trackPosition)
            {
                UnityRuntime.Log("GA: Design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture) + " at " + trackPosition);
            }
        }

        public static class Business
        {
            public static void NewEvent(string eventName, string currency, int amount)
            {
                UnityRuntime.Log("GA: Business " + eventName + " " + currency + " " + amount.ToString(CultureInfo.InvariantCulture));
            }

            public static void NewEvent(string eventName, string currency, int amount, Vector3 trackPosition)
            {
                UnityRuntime.Log("GA: Business " + eventName + " " + currency + " " + amount.ToString(CultureInfo.InvariantCulture) + " at " + trackPosition);
            }
        }
    }
}

public class GA_User
{
    public enum Gender
    {
        Unknown,
        Male,
        Female,
    }
}
