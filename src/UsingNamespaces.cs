/*
 * Namespaces that files name in `using` lines but from which nothing is used
 * (Test.cs, EatMatchPopup.cs: Scrip; GameModelScene.cs, GameOverLayer.cs: Framework.Core;
 * RoomController.cs: UILogic; CharacterCfg.cs: TSceneBase).
 */
namespace Scrip
{
}

namespace Framework.Core
{
}

namespace UILogic
{
}

namespace TSceneBase
{
}
