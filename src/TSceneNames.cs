/*
 * Lists the game's scene ids and converts between id and index, where the order of csGameScenes
 * defines the index. Id lookups ignore case. Unknown ids give -1, and out-of-range indices give an
 * empty string. csSilverDressStore and csCreateAvatar are not in csGameScenes, so
 * getSceneIndexById returns -1 for them.
 */
using UnityEngine;
using GameBase;

public class TSceneNames
{
    public const string csWaterIsland = "超级高手";
    public const string csFireIsland  = "FireIsland";
    public const string csSoilIsland  = "SoilIsland";
    public const string csAirIsland   = "AirIsland";
    public const string csWoodIsland  = "WoodIsland";
    public const string csSandIsland  = "SandIsland";
    public const string csSilverIsland  = "SilverIsland";
    public const string csGoldIsland  = "GoldIsland";
    public const string csSilverDressStore = "SilverDressStore";
    public const string csCreateAvatar = "CreateAvatar";

    public static readonly string[] csGameScenes = {
                                                      csWaterIsland, 
                                                      csFireIsland,
                                                      csSoilIsland, 
                                                      csAirIsland,
                                                      csWoodIsland,
                                                      csSandIsland,
                                                      csSilverIsland,
                                                      csGoldIsland,
                                                   };

    public static int getSceneIndexById(string scenesId)
    {
        for (int i = 0; i < csGameScenes.Length; ++i)
        {
            if (SysImport.strIsEqualIgnoreCase(scenesId, csGameScenes[i]))
            {
                return i;
            }
        }

        return -1;
    }

    public static string getSceneIdByIndex(int index)
    {
        if (index >= 0 && index < csGameScenes.Length)
        {
            return csGameScenes[index];
        }

        return string.Empty;
    }

    public static string DefaultScene
    {
        // Index 0 of csGameScenes, used whenever no valid stored server is found.
        get { return csWaterIsland; }
    }
}
