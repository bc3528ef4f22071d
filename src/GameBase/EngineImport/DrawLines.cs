/*
 * Animates a polyline being drawn. draw takes each rectangle's x and y as a point and works out
 * each segment's length, direction and duration from one constant speed. update then moves a pen
 * along the segments using frame time. Each step reports the drawn part to an IDrawLinesDelegate
 * as the points so far plus the pen position, and it signals each point the pen reaches.
 * setVertexes is a separate static helper that turns relative points into world positions on a
 * LineRenderer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * 画一条折线，并动画显示出来。
 * */

namespace GameBase.EngineImport
{
    public class DrawLines {

        private class TLineInfo
        {
            public float dis = 0;
            public Vector2 dir = Vector2.zero;
            public float movingTime = 0;         // 执行行进该条线预计的时间
            public float elapsedTime = 0;       // 已经经过的时间。

            public TLineInfo()
            {

            }

            /**
             * 重置
             */ 
            public void clear()
            {
                dis = 0;
                dir = Vector2.zero;
                movingTime = 0;
                elapsedTime = 0;
            }

        }


        /// <summary>
        /// Set only by draw with valid input, and update does nothing while it is false.
        /// </summary>
        private bool m_IsValid = false;
        /**
         * 每条线所需的信息
         * */ 
        private List<TLineInfo> m_LineInfoList = new List<TLineInfo>();

        /**
         * 坐标系拥有点的列表
         */ 
        private List<Vector2> m_PointList = new List<Vector2>();

        /*
         * 移动总时间
         * */ 
        private float m_TotalSec = 0;

        /**
         * 所画出线的最终速度
         */ 
        private float m_Speed = 0;

        /**
         * 当前行进的线的索引
         */ 
        private int m_CurLineIndex = -1;

        /**
         * 需要渲染显示的委托类对象
         */ 
        private IDrawLinesDelegate m_Delegate = null;

        public DrawLines()
        {

        }

        /**
         *  计算：线的长度，线的方向，从路途的第0条线到最后1条线的总长度，
         *  以及总时间（总长度/速度--由参数决定）计算出0~1条线的行进时间，和全线速度
         */ 
        private void calcLinesInfos()
        {
            float totalDis = 0.0f;
            // One TLineInfo for each pair of neighbouring points, so n points give n-1 segments.
            for (int i = 0; i < m_PointList.Count - 1; i++)
            {
                int index = i+1;
                Vector2 dirVector = m_PointList[index] - m_PointList[i];
                TLineInfo lineInfo = new TLineInfo();
                lineInfo.dis = dirVector.magnitude;             // 线的长度
                lineInfo.dir = dirVector.normalized;             // 线的方向向量
                m_LineInfoList.Add(lineInfo);
                totalDis += lineInfo.dis;
            }

            // 根据设定好的速度（通过路程的总长度和总时间计算得到），计算每段路的行驶时间。
            m_Speed = totalDis / m_TotalSec;
            // For example, points (0,0), (3,4) and (3,10) give lengths 5 and 6. With totalSec 2
            // the speed is 5.5, and the segments take about 0.91 and 1.09 seconds.
            foreach (var curItem in m_LineInfoList)
            {
                curItem.movingTime = curItem.dis / m_Speed;
            }
        }

        /**
         * 通知更新画线
         */ 
        private void updateLines(Vector2 curPos)
        {
            if (m_Delegate != null)
            {
                // The drawn points are the start of the current segment and every point before it,
                // plus the pen. For example, index 1 gives p0, p1 and curPos. The Min cap covers
                // the end, when the index equals the last point.
                int pointCnt = m_CurLineIndex + 2;
                pointCnt = Mathf.Min(pointCnt, m_PointList.Count);
                Vector2[] points = new Vector2[pointCnt];
                for (int i = 0; i < pointCnt-1; i++)
                {
                    points[i] = m_PointList[i];
                }

                points[pointCnt-1] = curPos;
                m_Delegate.updateLines(points);
            }
        }

        private void updateLinePoint(int pointIndex)
        {
            if (null != m_Delegate)
            {
                // draw calls this with index 0, and update calls it with each newly reached index,
                // including the last point.
                if(0<= pointIndex && pointIndex< m_PointList.Count)
                {
                    m_Delegate.updateLinePoint(pointIndex);
                }
                
            }
        }

        /**
         * 更新线的绘制位置
         */ 
        public void update(float deltaSec)
        {
            // The pen is finished once the index reaches the last point, because no segment
            // follows it.
            if (m_IsValid && m_CurLineIndex< m_PointList.Count-1)
            {
                TLineInfo curLineInfo = m_LineInfoList[m_CurLineIndex];
                curLineInfo.elapsedTime += deltaSec;

                if (curLineInfo.elapsedTime >= curLineInfo.movingTime)            // 完成了一次绘制
                {
                    // Time left over past this segment is carried into the next one by the
                    // recursive call. This lets a long frame cross several segments and keeps the
                    // whole run close to totalSec.
                    float overTime = curLineInfo.elapsedTime - curLineInfo.movingTime;      // 溢出来的时间单独走
                    ++m_CurLineIndex;

                    // The polyline is first reported ending exactly at the reached point, and then
                    // that point is announced.
                    updateLines(m_PointList[m_CurLineIndex]);
                    updateLinePoint(m_CurLineIndex);

                    update(overTime);    // 递归
                }
                else
                {
                    // The pen sits at the segment start plus its direction times the distance
                    // travelled, which is speed times elapsed time.
                    Vector2 curPos = m_PointList[m_CurLineIndex] + curLineInfo.dir * (m_Speed * curLineInfo.elapsedTime);
                    updateLines(curPos);
                }
            }
        }

        public void clear()
        { 
            // clear维护的数组
            m_PointList.Clear();        
            m_LineInfoList.Clear();

            m_IsValid = false;
            m_Speed = 0;
            // -1 marks that no segment is active.
            m_CurLineIndex = -1;
            m_TotalSec = 0;
        }

        /**
         * 画线
         */ 
        public void draw(Rect[] rltvRects, float totalSec)
        {
            // Any earlier animation is discarded, so each draw starts again from the first point.
            clear();

            // Needs at least two points and a positive duration. Otherwise the object stays
            // cleared and update does nothing.
            if (rltvRects != null && rltvRects.Length > 1 && totalSec> 0)
            {
                m_IsValid = true;
                m_TotalSec = totalSec;      // 动画总时间

                for (int i=0; i< rltvRects.Length; i++)
                {
                    Vector2 pointVector = new Vector2(rltvRects[i].x, rltvRects[i].y);
                    m_PointList.Add(pointVector);
                }
                m_CurLineIndex = 0;
                calcLinesInfos();

                // Announces the starting point before any time has passed.
                updateLinePoint(m_CurLineIndex);
            }

        }

        /**
         * 设置委托
         */
        public void setDelegate(IDrawLinesDelegate linesDelegate)
        {
            m_Delegate = linesDelegate;
        }

        /**
         * 设置线的点坐标，将转化后的点绘制到linerender上面。
         * renderer 绘制线
         * camera  
         * rltvPoints   转换过的点
         * parent   绘制线的节点
         */ 
        public static void setVertexes(LineRenderer renderer, Camera camera, Vector2[] rltvPoints, Vector2 screenScales, Rect parent)
        {
            if (renderer != null)
            {
                if (null != rltvPoints)
                {
                    // One vertex for each point, while a null array empties the renderer instead.
                    renderer.SetVertexCount(rltvPoints.Length);

                    Rect rltvRect;
                    rltvRect = new Rect();

                    Vector3 wrdPos = Vector3.zero;
                    for(int i=0; i< rltvPoints.Length; i++)
                    {
                        rltvRect.x = rltvPoints[i].x;
                        rltvRect.y = rltvPoints[i].y;
                        // Zero size, so each point maps as a position only.
                        rltvRect.width = 0;
                        rltvRect.height = 0;

                        // 将每个线的 relative 坐标转化为 screen 坐标。
                        Rect worldRect = UnityImport.getWorldRect(screenScales, parent, rltvRect);
                        // Screen space y grows upward, so the top-down y is flipped against
                        // Screen.height. A depth one unit past the near clip plane keeps the
                        // points in front of the camera.
                        wrdPos.Set(worldRect.x, Screen.height - worldRect.y, camera.nearClipPlane + 1);
                        // 转化到世界坐标系
                        wrdPos = camera.ScreenToWorldPoint(wrdPos);
                        renderer.SetPosition(i, wrdPos);
                    }
                }
                else
                {
                    renderer.SetVertexCount(0);
                }
            }
        }


    }
}
