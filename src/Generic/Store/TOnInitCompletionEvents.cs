using System;
using UnityEngine;
using UnityEngine.Events;

namespace Generic.Store
{
    // 商店初始化完成事件，参数为商店的 GameObject。
    [Serializable]
    public class TOnInitCompletionEvents : UnityEvent<GameObject> { }
}
