// 四个32位寄存器的状态。
internal struct ABCDStruct
{
    /// <summary>
    /// Each of the four fields is an unsigned 32-bit value.
    /// </summary>
    public uint A;
    public uint B;
    public uint C;
    public uint D;
}
