/*
 * Namespaces that room files name in `using` lines but from which nothing is used
 * (RoomController.cs: Billiards.Game; RoomControllerBase.cs: ChatInfo;
 * RoomPlayerInfoSprite.cs: RoomPlayerData).
 */
namespace Billiards.Game
{
}

namespace ChatInfo
{
}

namespace RoomPlayerData
{
}
