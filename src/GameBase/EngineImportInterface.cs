/*
 * 引擎接口的命名空间(CPAEvents引用，当前没有成员)。
 */
namespace GameBase.EngineImportInterface
{
}
