namespace GameBase.EngineImport
{
    /*
     * 带编号的文本（字幕等）。SubtitleList只以别名引用，未使用任何成员。
     * */
    public class TIDText
    {
    }
}
