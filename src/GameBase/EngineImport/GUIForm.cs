/*
 * Base for GUI forms. Each form adds itself to GUIFormManager on Awake and removes itself on
 * OnDestroy, and the class has static helpers that scale rectangles by screen ratios.
 */
using UnityEngine;
using GameBase;

namespace GameBase.EngineImport
{
    public class GUIForm : MonoBehaviour, IGUIForm
    {
        protected virtual void Awake()
        {
            GUIFormManager.RegisterForm(this);
        }

        protected virtual void OnDestroy()
        {
            GUIFormManager.UnregisterForm(this);
        }

        /**
         *  各类窗口根据自己是否变成异形屏，派生实现。
         * */
        public virtual void Resize(Vector2 scale)
        {
            
        }

        /*
         * 将rect按照屏幕比例进行缩放。
         * 注意，因为可能是基于ngui的，那么需要将UI在中点展开，那么rootRect的Center坐标必须在(0.5f,0.5f)，否则UI会永久偏移。
         * */
        public static Rect mapRootRect(Rect rootRect, Vector2 scales)
        {
            Rect current = rootRect;
            current.width = rootRect.width * scales.y;
            current.height = rootRect.height * scales.y;
            // Width and height use only scales.y, while the centre x is scaled by scales.x and the
            // rect is re-centred there. For example, a root at x 0.25 with width 0.5 and scales
            // (2, 1) becomes width 0.5 at x 0.75.
            current.x = rootRect.center.x * scales.x - current.width * 0.5f;
            current.y = rootRect.y * scales.y;

            return current;
        }

        public static Rect mapRelativeRect(Rect rect, Vector2 scale)
        {
            // All four values use scale.y, so relative rects keep their aspect.
            rect.x = rect.x * scale.y;
            rect.y = rect.y * scale.y;
            rect.width = rect.width * scale.y;
            rect.height = rect.height * scale.y;
            return rect;
        }

        // Gets the actually root rect.
        public static Rect getRootRect(Rect currentRootRect, Rect currentRelativeRect)
        {
            currentRelativeRect.x += currentRootRect.x;
            currentRelativeRect.y += currentRootRect.y;

            return currentRelativeRect;
        }

        public static void CalcCurrentRect(GUIRect parentRect, ref GUIRect rltvRect, Vector2 scale)
        {
            // 映射为当前rect Apply the current(real time) resolution scale to the relative rect.
            rltvRect.Current = mapRelativeRect(rltvRect.Src, scale);
            // Order matters: Src is scaled first and then offset by the parent's Current, which
            // must already be computed.
            rltvRect.Current = getRootRect(parentRect.Current, rltvRect.Current);
        }
    }
}
