/*
 * Sends one fixed GameAnalytics design event each when a task is opened or an award is claimed.
 */
using UnityEngine;

namespace Chest
{
    public class ChestGAImport
    {
        public static void OpenTask()
        {
            GA.API.Design.NewEvent("Chest-StartNewTask");
        }

        public static void ReceiveAward()
        {
            GA.API.Design.NewEvent("Chest-ReceiveAward");
        }
    }
}
