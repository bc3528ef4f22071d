// 原生插件的命名空间；CharacterCfg 引用它，本工程中没有其中的类型。
namespace Generic.NativePlugins
{
}
