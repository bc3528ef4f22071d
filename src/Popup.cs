using System.Collections.Generic;

using LitJson;

using UnityEngine;

public class Popup
{
	/// <summary>
	/// Popup list class.
	/// </summary>
    public class TListEntry
	{
        public string selText = string.Empty; /// <sub selected text.
        public string subSelTex = string.Empty; /// <selected texture file.

        public void clear()
		{
			selText = string.Empty;
			subSelTex = string.Empty;
		}
	}

	/// <summary>
	/// Draws the popup list if possible.
	/// </summary>
	/// <returns>true: start choise;</returns>
	public static bool List(GUIStyle captionStyle, string caption, Rect position, ref int listEntry, string[] list, GUIStyle listStyle, Texture2D selTex)
	{
        bool onGetChoise = false;
		// Draw the caption at the current scroll position
		GUI.Label(position, caption, captionStyle);
        position.y += position.height;

        if (list != null && list.Length > 0)
        {
            Rect listHolderPos = position;
            listHolderPos.height = list.Length * position.height;

            // Draw a label that will act as the background for the list (as you cannot insert a rect between scrollview items).
            GUI.Box(listHolderPos, string.Empty);

            // Create a grid of buttons in a vertical list. Set the button press to activate the navigation and set the current scene
            // accordingly. Set the style of the buttons to the same as the caption (but it could be anything).
		    int oldListEntry = GUI.SelectionGrid(listHolderPos, listEntry, list, 1, listStyle);
		    if (oldListEntry != listEntry && oldListEntry >= 0)
            {
                listEntry = oldListEntry;
                onGetChoise = true;
            }

		    if (oldListEntry >= 0)
		    {
                Rect selectedRect = position; 
                selectedRect.y += oldListEntry * position.height;
                GUI.DrawTexture(selectedRect, selTex, ScaleMode.StretchToFill, true);
		    }
        }
        return onGetChoise;
	}
}
