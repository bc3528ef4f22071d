/*
 * Draws immediate-mode GUI buttons, textures and labels from texture arrays, and can overlay a
 * shine material drawn through GL in screen-normalized coordinates. The scale variants first turn
 * a source rect into a drawing rect, then hand it to button, texture or GUI.Label. A source rect
 * is mapped either alone through GUIForm.mapRootRect or relative to a parent through
 * UnityImport.getWorldRect. All buttons share one static GUIStyle that button refills on every
 * call, and GUI.Button only works inside an OnGUI pass.
 */
using UnityEngine;

namespace GameBase.EngineImport
{
    // draw button with texture
    public class VGUI
    {
		// button texture index, if clicked or disabled is missing, just use normal
		public const int BUTTON_NORMAL   = 0;
		public const int BUTTON_CLICKED  = 1;
		public const int BUTTON_DISABLED = 2;
	  	/// <summary>
	  	/// Hover is used only for enabled buttons, and only when the array has at least four
	  	/// entries; unlike clicked and disabled, it has no fallback.
	  	/// </summary>
	  	public const int BUTTON_HOVER	 = 3;
       
        /// <summary>
        /// Shared by every button call; its backgrounds are reset and refilled each time, so one
        /// button's textures never carry over to the next.
        /// </summary>
        private static GUIStyle g_ButtonStyle = new GUIStyle();

        /// <summary>
        /// Returns true on the frame the button is clicked, as GUI.Button does. Returns false and
        /// draws nothing when textures is null or empty. Element 0 is the normal background and
        /// also the fallback for the clicked and disabled states.
        /// </summary>
        public static bool button(Rect           buttonRect, 
                                  Texture2D[]    textures, 
                                  bool           isEnabled)
        {            
            if (textures != null && textures.Length > 0)
            {
				// texture 0 for normal
                Texture2D normalTexture = textures[BUTTON_NORMAL];
				// texture 1 for clicked
                if (textures.Length > 1 && textures[BUTTON_CLICKED] != null)
                {
                    // The clicked texture becomes the pressed (active) background; with a
                    // one-element array the button shows element 0 while pressed too.
                    normalTexture = textures[BUTTON_CLICKED];
                }
				// texture 2 for disable
                Texture2D disableTexture = textures[BUTTON_NORMAL];
                if (textures.Length > 2 && textures[BUTTON_DISABLED] != null)
                {
                    disableTexture = textures[BUTTON_DISABLED];
                }

				// reset background first
                g_ButtonStyle.normal.background   = null;
                g_ButtonStyle.active.background   = null;
              	g_ButtonStyle.hover.background = null;

                if (isEnabled)
                {
                    g_ButtonStyle.normal.background = textures[BUTTON_NORMAL];
                    g_ButtonStyle.active.background = normalTexture;
					// texture 3 for hover
					if (textures.Length > BUTTON_HOVER)
					{
						g_ButtonStyle.hover.background = textures[BUTTON_HOVER];
					}
                }
                else
                {
					// if button is disable, just display disable
                    g_ButtonStyle.normal.background = disableTexture;
                    // A disabled button gets no hover background, so it looks the same whether or
                    // not the pointer is over it.
                    g_ButtonStyle.active.background = disableTexture;
                }

                // GUI.enabled is global GUI state; saving and restoring it keeps this button's
                // disabled state from greying out controls drawn after it.
                bool oldEnabled = GUI.enabled;
                GUI.enabled = isEnabled;
                    bool retBool  = GUI.Button(buttonRect, string.Empty, g_ButtonStyle);
                GUI.enabled = oldEnabled;

                return retBool;
            }

            return false;
        }

        public static bool scaleButton(Vector2        scales,
                                       Rect           srcRect, 
                                       Texture2D[]    textures, 
                                       bool           isEnabled)
        {
            // Maps the source rect with scales through GUIForm.mapRootRect; the overload below
            // instead places a rect relative to a parent rect through UnityImport.getWorldRect.
            Rect buttonRect = GUIForm.mapRootRect(srcRect, scales);
            return button(buttonRect, textures, isEnabled);
        }

        public static bool scaleButton(Vector2        scales,
                                       Rect           srcRltvRect, 
                                       Rect           srcParentRc, 
                                       Texture2D[]    textures, 
                                       bool           isEnabled)
        {
            Rect buttonRect = UnityImport.getWorldRect(scales, srcParentRc, srcRltvRect);
            return button(buttonRect, textures, isEnabled);
        }

        /// <summary>
        /// Draws the button and then the shine over the same rect, but only when the button is
        /// enabled and a material is given; the click result comes from button alone.
        /// </summary>
        public static bool shinyButton(Rect           buttonRect, 
                                       Texture2D[]    textures, 
                                       bool           isEnabled, 
                                       Material       shineMaterial)
        {
            bool ret = button(buttonRect, textures, isEnabled);

            if (shineMaterial != null)
            {
                if (isEnabled)
                {
                    drawRectWithMaterial(buttonRect, shineMaterial);
                }
            }

            return ret;
        }

        public static bool scaleShinyButton(Vector2        scales,
                                            Rect           srcRect, 
                                            Texture2D[]    textures, 
                                            bool           isEnabled, 
                                            Material       shineMaterial)
        {
            Rect buttonRect = GUIForm.mapRootRect(srcRect, scales);
            return shinyButton(buttonRect, textures, isEnabled, shineMaterial);
        }

        /// <summary>
        /// Draws the material's first pass as a textured quad through GL, bypassing GUI styles;
        /// rect comes in GUI pixel coordinates with the origin at the top left.
        /// </summary>
        public static void drawRectWithMaterial(Rect rect, Material mat)
        {
            GL.PushMatrix();
            GL.LoadOrtho(); // setup extended ortho coordinates
  
            // activate the first shader pass (in this case we know it is the only pass)
            mat.SetPass(0);
            // draw a textured quad (just the vertices)

            float oneWidth  = 1.0f / Screen.width;
            float oneHeight = 1.0f / Screen.height;
            
            rect.x      = rect.x      * oneWidth;
            // GUI rects grow downward from the top, while GL ortho space grows upward from 0 to 1,
            // so y is flipped using the rect's bottom edge. Example on an 800x600 screen: rect
            // (100, 50, 200, 100) becomes x 0.125, y 1 - 150/600 = 0.75, width 0.25 and height
            // about 0.167.
            rect.y      = 1.0f - (rect.y + rect.height) * oneHeight;
            rect.width  = rect.width  * oneWidth;
            rect.height = rect.height * oneHeight;

            GL.Begin(GL.QUADS);
                // Texture coordinates run 0..1 in the same corner order as the vertices, so the
                // material's texture is stretched over the whole rect.
                GL.TexCoord2(0.0f, 0.0f); 
                GL.Vertex3(rect.xMin, rect.yMin, 0);
                GL.TexCoord2(0.0f, 1.0f); 
                GL.Vertex3(rect.xMin, rect.yMax, 0);

                GL.TexCoord2(1.0f, 1.0f); 
                GL.Vertex3(rect.xMax, rect.yMax, 0);
                GL.TexCoord2(1.0f, 0.0f); 
                GL.Vertex3(rect.xMax, rect.yMin, 0);
            GL.End();
            GL.PopMatrix();
        }

        // Texture
		public static void texture(Rect srcRect, Texture2D background, bool alphaBlend)
        {
            // Stretches the texture to fill the rect, ignoring its aspect ratio; alphaBlend is
            // passed straight to GUI.DrawTexture.
            GUI.DrawTexture(srcRect, background, ScaleMode.StretchToFill, alphaBlend);
        }

        public static void scaleTexture(Vector2 scales, Rect srcRect, Texture2D background, bool alphaBlend)
        {
            Rect imageRect = GUIForm.mapRootRect(srcRect, scales);
            VGUI.texture(imageRect, background, alphaBlend);
        }

        /// <summary>
        /// Unlike shinyButton, always draws the shine overlay after the texture, with no enabled
        /// check.
        /// </summary>
        public static void scaleShinyTexture(Vector2   scales, 
                                             Rect      srcRect, 
                                             Texture2D background, 
                                             bool      alphaBlend, 
                                             Material  shineMaterial)
        {
            Rect imageRect = GUIForm.mapRootRect(srcRect, scales);
            GUI.DrawTexture(imageRect, background, ScaleMode.StretchToFill, alphaBlend);
            drawRectWithMaterial(imageRect, shineMaterial);
        }

        public static void scaleShinyTexture(Vector2    scales, 
                                             Rect       srcRltvRect,
                                             Rect       srcParentRect,
                                             Texture2D  background, 
                                             bool       alphaBlend, 
                                             Material   shineMaterial)
        {
            Rect imageRect = UnityImport.getWorldRect(scales, srcParentRect, srcRltvRect);
            GUI.DrawTexture(imageRect, background, ScaleMode.StretchToFill, alphaBlend);
            drawRectWithMaterial(imageRect, shineMaterial);
        }

        public static void scaleTexture(Vector2 scales, Rect srcRltvRect, Rect srcParentRect, Texture2D background, bool alphaBlend)
        {
            Rect imageRect = UnityImport.getWorldRect(scales, srcParentRect, srcRltvRect);
            VGUI.texture(imageRect, background, alphaBlend);
        }


        public static void scaleLabel(Vector2 scales, Rect srcRect, GUIStyle infoStyle, string info)
        {
            Rect labelRect = GUIForm.mapRootRect(srcRect, scales);
            GUI.Label(labelRect, info, infoStyle);
        }

		/// <summary>
		/// Unscaled counterpart of scaleLabel: srcRect is used as given.
		/// </summary>
		public static void label(Rect srcRect, GUIStyle infoStyle, string info)
		{
			GUI.Label(srcRect, info, infoStyle);
		}

        public static void scaleLabel(Vector2 scales, Rect srcRltvRect, Rect srcParentRect, GUIStyle infoStyle, string info)
        {
            Rect labelRect = UnityImport.getWorldRect(scales, srcParentRect, srcRltvRect);
            GUI.Label(labelRect, info, infoStyle);
        }

		/// <summary>
		/// Same as the string overload above, but takes GUIContent, so a label can carry an image
		/// or tooltip.
		/// </summary>
		public static void scaleLabel(Vector2 scales, Rect srcRltvRect, Rect srcParentRect, GUIStyle infoStyle, GUIContent content)
		{
			Rect labelRect = UnityImport.getWorldRect(scales, srcParentRect, srcRltvRect);
			GUI.Label(labelRect, content, infoStyle);
		}
    }
}
