using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using GameBase;

namespace GameBase.EngineImport
{
	public static class UnityImport
	{
		private static System.Text.StringBuilder gStringBuilder;

		static UnityImport()
		{}

		//relative,whichi is based on parent rect.
		public static Rect getRect(Rect parent, Rect rltv)
		{
			Rect rect = rltv;
			rect.x += parent.x;
			rect.y += parent.y;

			return rect;
		}

		public static Vector2 worldToGUIPos(Camera camera, Vector3 wolrdPos)
		{
			var screenPos = camera.WorldToScreenPoint(wolrdPos);			
			var pos = (Vector2) screenPos;
			pos.y = Screen.height - screenPos.y;

			return pos;
		}
		
		// map a window rectangle(which is based on currentScreenSize )to screen bottom rectangle
		// - the window texture is designed on screenRefBase.width * sreenRefBase.height
		// - width/height of curRc is based on screenRefBase
		// - the map returns a value, which is based on current screen
		public static Rect mapReverseRect(Rect curRc, Vector2 scales)
		{
			float scaleX = 1.0f / scales.x;
			float scaleY = 1.0f / scales.y;
			
			Rect result = curRc;
			result.width = curRc.width * scaleY;
			result.height = curRc.height * scaleY;
			result.x = curRc.center.x * scaleX - result.width * 0.5f;
			result.y = curRc.y * scaleY;
			
			return result;
		}
		
		public static Rect mapRect(Rect rootRect, Vector2 scales)
		{
			Rect result = rootRect;
			result.width = rootRect.width * scales.y;
			result.height = rootRect.height * scales.y;
			result.x = rootRect.center.x * scales.x - result.width * 0.5f;
			result.y = rootRect.y * scales.y;
			
			return result;
		}
		
		public static Rect getWorldRect(Vector2 scales, Rect srcRelativeRect, float curRootX, float curRootY)
		{
			Rect result = srcRelativeRect;
			
			result.width *= scales.y;
			result.height *= scales.y;
			result.x = curRootX + srcRelativeRect.center.x  * scales.y - result.width * 0.5f;
			result.y = srcRelativeRect.y  * scales.y + curRootY;
			
			return result;
		}
		
		public static Rect getWorldRect(Vector2 scales, Rect rootRect, Rect srcRelativeRect)
		{
			Rect curRootRc = mapRect(rootRect, scales);
			
			return getWorldRect(scales, srcRelativeRect, curRootRc.x, curRootRc.y);
		}
		
		public static int getSuitableFontSize(int srcSize, Vector2 screenScales)
		{
			float srcValue = srcSize * screenScales.y;
			return Mathf.Max(Mathf.RoundToInt(srcValue), 4);
		}
		
		public static void setSuitableFontSize(GUIStyle style, int srcSize, Vector2 screenScales)
		{
			style.fontSize = getSuitableFontSize(srcSize, screenScales);
		}
		
		// update all fontSizes, based on fontSize in the map
		public static void resizeGUIStyleMap(Vector2 scale, Dictionary<GUIStyle, GUIStyle> styleMap)
		{
			foreach( var kvp in styleMap)
			{
                setSuitableFontSize(kvp.Value, kvp.Key.fontSize, scale);
			}
		}
		
		public static void fillGUISytleMap(Type type, object obj, Dictionary<GUIStyle, GUIStyle> styleMap)
		{
			FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
			if (fieldInfos != null)
			{
				foreach( var f in fieldInfos)
				{
					var value = f.GetValue(obj);
					if (value != null && value is GUIStyle)
					{
                        GUIStyle s = (GUIStyle)value;
                        styleMap[s] = new GUIStyle(s);
					}
				}
			}
		}
		
		public static void findChildByName(String name, Transform parent, bool isIgnoreCase, out Transform returnTrans)
		{
			returnTrans = null;
			
			for( int i = 0; i < parent.childCount && returnTrans == null; i++ )
			{
				Transform childTrans = parent.GetChild(i);
				if (String.Compare(childTrans.name, name, isIgnoreCase) == 0)
				{
					returnTrans = childTrans;
					break;
				}
				else
				{
					findChildByName(name, childTrans, isIgnoreCase, out returnTrans);
				}
			}
		}
		
		public static Vector3 getShortestDeltaDestAngles(Vector3 src, Vector3 dest)
		{
			Vector3 deltaVector = Vector3.zero;
			
			deltaVector.x = Mathf.DeltaAngle(src.x, dest.x);
			deltaVector.y = Mathf.DeltaAngle(src.y, dest.y);
			deltaVector.z = Mathf.DeltaAngle(src.z, dest.z);
			
			return src + deltaVector; 
		}
		
		public static string getLocalFileUrl(string fileName)
		{
			
			fileName =  "file:///" + fileName;
			
			return fileName;
		}
		
		public static string getValidFileName( string fileName)
		{
			return 	Path.Combine(
				Application.dataPath, fileName);
		}
		
		public static string getStreamingAssetsUrl(string assetBundleFileName)
		{
			string fullPath = Path.Combine(
				Application.streamingAssetsPath, assetBundleFileName);
			
			#if UNITY_EDITOR || UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_STANDALONE_LINUX
			if( ! fullPath.Contains("://") )
			{
				fullPath = "file:///" + fullPath;
			}
			#endif
			
			return fullPath;
		}
		
		public static Vector3 randRangeVector3(Vector3 min, Vector3 max)
		{
			Vector3 vector = Vector3.zero;
			
			vector.x = UnityEngine.Random.Range(min.x, max.x);
			vector.y = UnityEngine.Random.Range(min.y, max.y);
			vector.z = UnityEngine.Random.Range(min.z, max.z);
			
			return vector;
		}
		
		public static void SetActiveRecursively(GameObject obj, bool isActive)
		{
			if (obj != null)
			{
				for( int i = 0; i < obj.transform.childCount; i++ )
				{
					Transform child=obj.transform.GetChild(i);
					SetActiveRecursively(child.gameObject, isActive);
				}        
				
				obj.SetActive(isActive);
			}
			
		}
		
		public static Texture2D createTexture(int width, int height, Color clr)
		{
			Texture2D tex = new Texture2D(width, height);
			Color[] pixels = new Color[width * height];
			for( int i = 0; i < pixels.Length; i++ )
			{
				pixels[i] = clr;
			}		
			tex.SetPixels(pixels);
			tex.Apply();
			
			return tex;
		}
		
		public static Texture2D cutTexture(Texture2D srcTex, Vector2 scale)
		{
			scale.x = Mathf.Clamp01(scale.x);
			scale.y = Mathf.Clamp01(scale.y);			
			
			int newWidth = Mathf.FloorToInt(srcTex.width * scale.x);
			int newHeight = Mathf.FloorToInt(srcTex.height * scale.y);			
			
			if (newWidth>0 && newHeight>0)
			{
				Texture2D tex = new Texture2D(newWidth, newHeight);
				Color[] pixels = srcTex.GetPixels(0, 0, newWidth, newHeight);			
				tex.SetPixels(pixels);
				tex.Apply();
				
				return tex;
			}
			else
			{
				return null;
			}
		}
		
        public static void freeAndNil(ref GameObject obj)
		{
			if (obj != null)
			{
				UnityEngine.Object.Destroy(obj);
				obj = null;
			}
		}
		
		// when some lightmaps are removed, must use this func to ensure uv2 everything right! even if the lightmaps are all cleaned it also needed to call this func
		public static void resetFarLightmaps(Texture2D[] maps)
		{
			if (maps!=null && maps.Length>0)
			{
				LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
				LightmapData[] dataMaps = new LightmapData[maps.Length];
				for( int i = 0; i < maps.Length; i++ )
				{
					LightmapData data = new LightmapData();
					data.lightmapFar = maps[i];
					data.lightmapNear = null;
					dataMaps[i] = data;								
				}
				
				LightmapSettings.lightmaps = dataMaps;
			}
			else
			{
				LightmapSettings.lightmaps = null;
			}
		}
		
		private static void Swap(ref float x, ref float y)
		{
			float z = x;
			x = y;
			y = z;
		}
		
		public static Rect BoundsToScreenRect(Camera cam, Bounds bounds)
		{
			// Get mesh origin and farthest extent (this works best with simple convex meshes)
			Vector3 vOrigin = cam.WorldToScreenPoint(bounds.min);
			Vector3 vExtent = cam.WorldToScreenPoint(bounds.max);
			
			// Create rect in screen space and return - does not account for camera perspective
			if (vOrigin.x > vExtent.x)
			{
				Swap(ref vOrigin.x, ref vExtent.x);
			}
			
			if (vOrigin.y < vExtent.y)
			{
				Swap(ref vOrigin.y, ref vExtent.y);
			}
			
			return new Rect(vOrigin.x, Screen.height - vOrigin.y, vExtent.x - vOrigin.x, vOrigin.y - vExtent.y);
		}
		
		public static void setGUIAlpha(float curAlpha)
		{
			var tempColor = GUI.color;
			tempColor.a = curAlpha;
			GUI.color = tempColor;
		}
		
		public static bool printStringList(string title, List<string> strList, long receivedTimeTicks)
		{
			if(TextLog.canWriteLog(TLogType.ltAssert) && strList != null && strList.Count > 0)
			{
				if (gStringBuilder == null)
				{
					gStringBuilder = new System.Text.StringBuilder();
				}
				
				gStringBuilder.Remove(0, gStringBuilder.Length);
				gStringBuilder.Append(title);
				for( var i = 0; i < strList.Count; i++)
				{
					gStringBuilder.Append(strList[i]);
					gStringBuilder.Append("\t");
				}
				TextLog.writeLine(TLogType.ltAssert, gStringBuilder.ToString(), receivedTimeTicks);
				return true;
			}
			
			return false;
		}
		
		public static void SetTextTopAlign(Text text, RectTransform parent)
		{
			var size = text.rectTransform.sizeDelta;
			size.y = text.preferredHeight;
			text.rectTransform.sizeDelta = size;
			
			var pos = text.rectTransform.anchoredPosition;
			pos.y = -(text.preferredHeight - parent.rect.height) / 2.0f;
			text.rectTransform.anchoredPosition = pos;
		}
		
		public static void AddUIEventTrigger(GameObject uiObject, EventTriggerType triggerType, UnityAction<BaseEventData> action)
		{
			var eventTrigger=uiObject.GetComponent<EventTrigger>();
			if (eventTrigger == null)
			{
				eventTrigger = uiObject.AddComponent<EventTrigger>();
			}

			if (eventTrigger.delegates == null)
			{
				eventTrigger.delegates = new List<EventTrigger.Entry>();
			}

			var entry = new EventTrigger.Entry();
			entry.callback.AddListener(action);
			entry.eventID = triggerType;
			eventTrigger.delegates.Add(entry);
		}

		public static void AddGenericButtonListeners(MonoBehaviour target, UnityAction<BaseEventData> downAction, UnityAction<BaseEventData> upAction)
		{
			FieldInfo[] fields = target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
			if (fields != null) 
			{
				foreach( var f in fields)
				{
					var value = f.GetValue(target);
					if (value == null)
					{
						continue;					
					}
					
					if (value is GameObject)
					{
                        UnityImport.AddUIEventTrigger((GameObject)value, EventTriggerType.PointerDown, downAction);
                        UnityImport.AddUIEventTrigger((GameObject)value, EventTriggerType.PointerUp, upAction);
					}
					
					if (value is GameObject[])
					{
						var gos = (GameObject[]) value;

						foreach (var go in gos) 
						{
                            UnityImport.AddUIEventTrigger(go, EventTriggerType.PointerDown, downAction);
                            UnityImport.AddUIEventTrigger(go, EventTriggerType.PointerUp, upAction);							
						}
					}
				}
			}
		}

		public static void SetLayer(Transform transform, int layer)
		{
            if (transform != null)
            {
                transform.gameObject.layer = layer;
                for (int i = 0; i < transform.childCount; i++)
                {
                    UnityImport.SetLayer(transform.GetChild(i), layer);
                }
            }
		}

		public static Rect GetScreenRect(this RectTransform rectTransform, Camera cam = null)
		{
			// This returns the four corners of the RectTransform in World Space
			Vector3[] worldCorners = new Vector3[4];
			rectTransform.GetWorldCorners(worldCorners);
			
			// Since they are in world space, we need to convert to screen space
			var xMin = float.PositiveInfinity;
			var xMax = float.NegativeInfinity;
			var yMin = float.PositiveInfinity;
			var yMax = float.NegativeInfinity;
			
			for(int i = 0 ; i < worldCorners.Length ; i++)
			{
				var screenCoord = (Vector3)RectTransformUtility.WorldToScreenPoint(cam, worldCorners[i]);
				
				if (screenCoord.x < xMin) xMin = screenCoord.x;
				if (screenCoord.x > xMax) xMax = screenCoord.x;
				if (screenCoord.y < yMin) yMin = screenCoord.y;
				if (screenCoord.y > yMax) yMax = screenCoord.y;
			}
			var result = new Rect(xMin , yMin , xMax - xMin , yMax - yMin);
			return result;
		}

		public static void ForceQuit()
		{
			Application.Quit();
		}
	}
}
