/*
 * Namespaces that files name in `using` lines but from which nothing is used
 * (Controller.cs: CysaRa, Controllers.Game, Components.ServerScene, Components.Rank, GameRank;
 * Constants.cs: GameBase.Singleton; GameBase/LaunchManager.cs: Crypto.Utl).
 */
namespace CysaRa
{
}

namespace Controllers.Game
{
}

namespace Components.ServerScene
{
}

namespace Components.Rank
{
}

namespace GameRank
{
}

namespace GameBase.Singleton
{
}

namespace Crypto.Utl
{
}
