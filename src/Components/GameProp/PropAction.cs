namespace Components.GameProp
{
    /// <summary>
    /// 延迟计算的委托。
    /// </summary>
    /// <param name="arg0">参数1.</param>
    /// <param name="arg1">参数2.</param>
    /// <returns>返回值.</returns>
    public delegate T1 PropAction<T0, T1>(T0 arg0, T1 arg1);
}
