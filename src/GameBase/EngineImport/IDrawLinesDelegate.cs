using UnityEngine;

namespace GameBase.EngineImport
{
    /**
     * 画线的回调：DrawLines每帧通知当前已画出的点，以及到达的线段端点
     */
    public interface IDrawLinesDelegate
    {
        // 当前需要画出的点（最后一个点为正在移动的点）
        void updateLines(Vector2[] points);

        // 到达第pointIndex个点
        void updateLinePoint(int pointIndex);
    }
}
