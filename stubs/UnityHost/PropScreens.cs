// The host example standing in for Unity's player: the item panel (PropScene) and the first-time purchase guide
// (PropGuide), which no script of src/ starts. The prefabs they load ("GameProps", "PropGuide", "PropAudioManager") are
// given the objects and Inspector data a prefab file holds. `add PropScene` does what the panel's caller would: it opens
// the panel (PropScene.createPropScene; kept across the room's reloads) and hands it the prop controller's item info of
// the player's own seat (updatePropInfo), keeps its status updates in PropUserList
// (PropStatusUpdateAction) and plays the player's rewards on it (playPropRewardAnimation). `add PropGuide` runs the
// guide for the signed-in player (IsCanGuide, queryPropInfo) and writes its answer to the log (`show` prints it).
using System;
using System.Linq;
using Components.GameProp;
using GameBase;
using UnityEngine;

namespace UnityHost
{
    public static class PropScreens
    {
        /// <summary>SceneTable.Place: the screen for PropScene or PropGuide (null: refused, the log says why); known is false for any other type.</summary>
        public static GameObject Place(Type type, out bool known)
        {
            known = true;
            if (type == typeof(PropScene)) return Panel();
            if (type == typeof(PropGuide)) return Guide();
            known = false;
            return null;
        }

        static bool s_Defined;

        /// <summary>The prefabs: the panel (its guide text under a frame of its own, a status sprite per TEquipedStatus; the
        /// other parts are the blank children a placeholder gives), the guide with its prop service comm, the item
        /// sounds with their clips, and the guide's NPC (ScreenRecipes').</summary>
        static void DefinePrefabs()
        {
            if (s_Defined)
            {
                return;
            }
            s_Defined = true;
            ScreenRecipes.DefineNpcs();
            int statuses = Enum.GetValues(typeof(TEquipedStatus)).Length;
            var scene = new SceneDef("GameProps");
            scene.Prefab(Node.Prefab("GameProps", "Components.GameProp.PropScene")
                    .Add(new Node("Guide").Add(new Node("GuideText", "UnityEngine.UI.Text"))))
                 .Wire("@GameProps", "PropScene.GuideText", "@GameProps/Guide/GuideText")
                 .Default("Components.GameProp.PropScene.StatusSprites",
                     t => SceneDef.AssetList(t, Enumerable.Range(0, statuses).Select(i => "Sprites/PropStatus" + i)));
            scene.Prefab(Node.Prefab("PropAudioManager", "Components.GameProp.PropAudioManager"));
            foreach (string clip in new[] { "RewardSuccClip", "RewardFailClip", "ClickedClip", "UpgradeClip", "RevivalClip", "LaunchedClip", "ExpiredClip" })
            {
                scene.Default("Components.GameProp.PropAudioManager." + clip, t => Resources.Load("Audio/Prop" + clip, t));
            }
            scene.Build();
            // PropGuide.instance loads its prefab untyped (Resources.Load(path)), which the stand-in keeps apart from the
            // GameObject-typed asset a SceneDef prefab fills: the guide and its comm go on that asset here
            var guide = (GameObject)Resources.Load("PropGuide");
            guide.GetComponent<PropGuide>();
            guide.GetComponent<Generic.Store.DressPropComm>();
        }

        static bool SignedIn(out TLoginInfo login)
        {
            login = GameArchive.Instance.onlineUser;
            if (string.IsNullOrEmpty(login.userName))
            {
                UnityRuntime.Log("UnityHost: the item panel and guide need a signed-in player (sign in first)");
                return false;
            }
            return true;
        }

        // ---------------------------------------------------------------- the panel

        static PropScene s_Panel;
        static int s_Seat = -1;
        static TLoginInfo s_Login;
        static bool s_Wired;

        static GameObject Panel()
        {
            if (!SignedIn(out s_Login))
            {
                return null;
            }
            DefinePrefabs();
            PropController controller = PropController.CreateInstance();
            if (!s_Wired)
            {
                s_Wired = true;
                controller.PropInfoEvents.AddListener(OnPropInfo);
                controller.PropRewardEvents.AddListener(OnRewards);
            }
            return Open().gameObject;
        }

        static PropScene Open()
        {
            if (s_Panel == null)
            {
                s_Panel = PropScene.createPropScene();
                UnityEngine.Object.DontDestroyOnLoad(s_Panel.gameObject);
                s_Panel.PropStatusUpdateAction = status =>
                    PropUserList.Instance.updatePlayerPropStatus(s_Login.userName, TShareData.Instance.CurServerId, status);
            }
            return s_Panel;
        }

        /// <summary>The player's seat: the seat the room's name map gives the player (kept, the map is cleared after a hand).</summary>
        static bool IsSelf(int seat)
        {
            if (SysImport.strIsEqualIgnoreCase(TShareData.Instance.GetPlayerName(seat), s_Login.userName))
            {
                s_Seat = seat;
            }
            return seat == s_Seat;
        }

        static void OnPropInfo(int seat, TEquipedProp prop)
        {
            if (IsSelf(seat))
            {
                Open().updatePropInfo(prop);
            }
        }

        static void OnRewards(TPlayerPropRewards[] rewards)
        {
            foreach (TPlayerPropRewards r in rewards)
            {
                if (r.seatIndex == s_Seat && s_Panel != null)
                {
                    DressPropsManager.TCallback callback;
                    callback.seatIndex = r.seatIndex;
                    callback.money = r.reward.currentMoney;
                    s_Panel.playPropRewardAnimation(r.reward, callback, null);
                }
            }
        }

        // ---------------------------------------------------------------- the guide

        static GameObject Guide()
        {
            TLoginInfo login;
            if (!SignedIn(out login))
            {
                return null;
            }
            DefinePrefabs();
            PropGuide guide = PropGuide.instance();
            if (!guide.IsCanGuide(login.userName))
            {
                UnityRuntime.Log("UnityHost: no guide for " + login.userName + " (asked already, or owns an item)");
                return guide.gameObject;
            }
            guide.queryPropInfo(login, null,
                () => UnityRuntime.Log("UnityHost: the guide offers the item (" + login.userName + " owns none)"),
                (error, result, callback) => UnityRuntime.Log(string.IsNullOrEmpty(error)
                    ? "UnityHost: guide answer: hasProp " + result.hasProp + ", toBuyProp " + result.toBuyProp
                    : "UnityHost: guide error: " + error));
            return guide.gameObject;
        }
    }
}
