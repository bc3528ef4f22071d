// 商店视图模型的命名空间；CharacterCfg 引用它，本工程中没有其中的类型。
namespace Generic.Store.ViewModels
{
}
