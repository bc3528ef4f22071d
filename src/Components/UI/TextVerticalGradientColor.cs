/*
 * Tints a UI Text's vertices with a top-to-bottom gradient: ModifyVertices walks the vertex list
 * in groups of four and multiplies each vertex color by colorTop or colorBottom through setColor
 * and Multiply.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Components.UI
{
	[RequireComponent(typeof(Text))]
	[AddComponentMenu("UI/Effects/Text Vertical Gradient Color")]

	public class TextVerticalGradientColor : BaseVertexEffect
	{
		public Color colorTop = Color.white;
		public Color colorBottom = Color.black;

		protected TextVerticalGradientColor()
		{
		}

		public static UnityEngine.Color32 Multiply(UnityEngine.Color32 a, UnityEngine.Color32 b)
		{
			// Each color channel is multiplied and shifted right by 8, so 128 times 255 gives 127.
			a.r = (byte)(a.r * b.r >> 8);
			a.g = (byte)(a.g * b.g >> 8);
			a.b = (byte)(a.b * b.b >> 8);
			a.a = (byte)(a.a * b.a * 32897 >> 23);
			return a;
		}

		private static void setColor(List<UIVertex> verts, int index, UnityEngine.Color32 c)
		{
			UIVertex vertex = verts[index];
			vertex.color = TextVerticalGradientColor.Multiply(vertex.color, c);
			verts[index] = vertex;
		}

		public override void ModifyVertices(List<UIVertex> verts)
		{
			if (!this.IsActive())
			{
				return;
			}
			
			for (int i = 0; i < verts.Count; i += 4)
			{
				// Within each group of four, the first two vertices get colorTop and the last two
				// get colorBottom.
				setColor(verts, i, colorTop);
				setColor(verts, i + 1, colorTop);
				setColor(verts, i + 2, colorBottom);
				setColor(verts, i + 3, colorBottom);

			}
		}

	}
}
