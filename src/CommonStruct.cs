using GameBase;
using UnityEngine;

// 牌的行程
public struct TConstantAcceleration
{
    public void init(float src, float target, float distance, float movingSec)
    {
        v0 = distance * 2 / movingSec;
        a = -v0 / movingSec;
        s0 = src;
        t = 0;
        s = target;
    }

    // 线性运动 0.5f * ( v + v0 ) * t = s
    // 匀加速运动 v0 * t + 0.5f * a * t * t = s;
    public bool update(float deltaSec, float minV, float totalMovingSec, out float cur)
    {
        t += deltaSec;
        cur = 0;
        bool retVal = false;
        if (t >= totalMovingSec)
        {
            retVal = true;
        }
        else
        {
            // v - v0 = a * t; --> (v - v0) / t = a;  --> v = v0 + a * t;
            float v = v0 + a * t;
            if (Mathf.Abs(v) > minV)
            {
                // 线性运动 0.5f * ( v + v0 ) * t = s
                // 匀加速运动 v0 * t + 0.5f * a * t * t = s;
                cur = v0 * t + 0.5f * (v - v0) * t;
                cur = cur + s0;
            }
            else
            {
                retVal = true;
            }
        }
        if (retVal)
        {
            cur = s;
        }
        return retVal;
    }
    public float v0;// m/s
    public float a;// m/s2
    public float t;
    public float s0;
    public float s;
};

public class CommonType
{
    /// <summary>
    /// 扔出卡牌时的随机偏移参数
    /// </summary>
    public struct TThrowedCardsParams
    {
        public Vector3 minRandOffset;

        public Vector3 maxRandOffset;

        public Vector3 minRandAngleOffset;

        public Vector3 maxRandAngleOffset;

        // 最大总体位置偏移量
        public Vector3 maxTotalOffset;

        // 最大总体角度偏移量
        public Vector3 maxTotalAngleOffset;

        // 控制卡牌位置运动的参数
        public float decelerationOffsetA;

        // 控制卡牌角度运动的参数
        public float decelerationAngleA;
    }
}

public struct TAutomaticLoginData
{
    // 是否处于自动登录大厅状态
    public bool isAutomaticLoginEntrance;

    // 当前所在的服务器ID
    public string currentServerId;

    // 从引导得到的需要进入的服务器ID
    public string targetServerId;

    // 从引导得到的需要进入的服务器 房间或比赛
    public TServerType targetServerType;

	// 正处于播放大厅岛屿引导动画的阶段
	public bool isPlayingIslandGuide;

    public void reset()
    {
        isAutomaticLoginEntrance = false;

        currentServerId = string.Empty;

        targetServerId = string.Empty;

        targetServerType = TServerType.stGameSvr;

		isPlayingIslandGuide = false;
    }
}

/**
 * 每个UI独有的参数
 * */
public class TGenericGUIParams
{
    public void clear()
    {
        alpha = 0f;
        rc.Set(0f, 0f, 0f, 0f);
        rc1.Set(0f, 0f, 0f, 0f);
    }

    public int index = -1;      // 用于快速索引

    public float alpha;         // 用于表示个数这样的信息
    
    public Rect rc;             // 用于位置信息
    
    public Rect rc1;            // 用于位置信息2
}
