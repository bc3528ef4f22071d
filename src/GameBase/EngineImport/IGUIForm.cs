/*
 * GUIFormManager passes width and height scale factors relative to 1280×720.
 */
using UnityEngine;

namespace GameBase.EngineImport
{
    /*
     * 窗口接口：屏幕尺寸（比例）变化时由GUIFormManager通知各窗口重新布局。
     * */
    public interface IGUIForm
    {
        void Resize(Vector2 scale);
    }
}
