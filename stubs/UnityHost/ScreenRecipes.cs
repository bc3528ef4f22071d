// The host example standing in for Unity's player: the NPC, map, notice and editor-tool screens and the keyboard table harness, which no script of src/
// starts. `add <Type>` gives the prefabs they load the objects and Inspector data a prefab file holds (the NPC's Idle and
// Speak clips, the review box, the clearance NPC's reward timings and reward prefab, the island map's islands and camera,
// the room prefabs' RoomConfig, the tool scene characters' clips), then does what the missing caller would: plays Subtitles
// on the NPC or a wrapper, opens the review prompt with the delegate below (IReviewDelegate: the answer goes to
// ReviewInfosMgr), runs the clearance NPC for FireIsland, opens the island map with MapData.txt's infos
// (IIslandsMapMgrDelegate: the pick is written to the log), opens Consign, starts the CPA launch event, puts Test on the
// room's table. `call ScreenRecipes.Notice <type> <force> <version> <info> <url>` stands for the notice service's answer.
using System;
using System.Linq;
using Components;
using Components.Consign;
using Components.CPA;
using Components.GameScenes;
using Components.Map;
using Components.NPC;
using Components.Notification;
using GameBase;
using GameBase.EngineImport;
using Generic.NPC;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityHost
{
    public static class ScreenRecipes
    {
        /// <summary>The message the NPC screens play: two text parts with a 2 s pause between them.</summary>
        public const string Subtitles = "欢迎来到碰胡子！[interval=2]点一下屏幕可以跳过。";

        /// <summary>SceneTable.Place: the screen for one of those types or Test (null: refused, the log says why); known is false for any other type.</summary>
        public static GameObject Place(Type type, out bool known)
        {
            known = true;
            if (type == typeof(NpcAnimation)) return Npc();
            if (type == typeof(GenericGuideNpcAnimation)) return Wrapper(() => GenericGuideNpcAnimation.CreateInstance(
                new TGuideMessage { message = Subtitles }, (go, guide) => Log("the guide NPC has finished: " + guide.message)));
            if (type == typeof(ScenesInitNpcAnimation)) return Wrapper(() => ScenesInitNpcAnimation.CreateInstance(Subtitles, go => Log("the scene NPC has finished")));
            if (type == typeof(StoreGuideNpcAnimation)) return Wrapper(() => StoreGuideNpcAnimation.CreateInstance(Subtitles, go => Log("the store NPC has finished")));
            if (type == typeof(PropPurchaseNpcAnimation)) return Wrapper(() => PropPurchaseNpcAnimation.CreateInstance(Subtitles, (go, done) => Log("the purchase NPC answers " + done)));
            if (type == typeof(ReviewNpcAnimation)) return Wrapper(() => ReviewNpcAnimation.InstanceReviewPrefab(s_Listener, "喜欢碰胡子吗？给我们一个好评吧！"));
            if (type == typeof(ClearanceNpcAnimation)) return Clearance();
            if (type == typeof(IslandsMapMgr)) return Map();
            if (type == typeof(ScenesMgr)) return Scenery();
            if (type == typeof(Consign)) return ConsignBox();
            if (type == typeof(CPAEvents)) return Cpa();
            if (type == typeof(AnimationsMgr)) return AnimationTool();
            if (type == typeof(Test)) return TableTest();
            known = false;
            return null;
        }

        static void Log(string line)
        {
            UnityRuntime.Log("UnityHost: " + line);
        }

        // ---------------------------------------------------------------- NPC

        static bool s_Npcs;

        /// <summary>The prefabs: the NPC (a legacy Animation with Idle and two Speak clips), its wrappers, the review box (a
        /// world-space Canvas and its text), the clearance NPC (reward timings per island, the reward prefab with its chest,
        /// a chip prefab per TMoneyType and the avatar drawer); PropScreens' guide uses them too.</summary>
        internal static void DefineNpcs()
        {
            if (s_Npcs)
            {
                return;
            }
            s_Npcs = true;
            var scene = new SceneDef("Npc");
            scene.Prefab(Node.Prefab("Npc", "Components.NPC.NpcAnimation"));
            foreach (string wrapper in new[] { "GenericGuideNpcAnimation", "ScenesInitNpcAnimation", "StoreGuideNpcAnimation", "PropPurchaseNpcAnimation", "ReviewNpcAnimation" })
            {
                scene.Prefab(Node.Prefab(wrapper, "Components.NPC." + wrapper));
            }
            scene.Prefab(Node.Prefab("ReviewBox", "Components.ReviewBox", "UnityEngine.Canvas"))
                 .Wire("@ReviewNpcAnimation", "ReviewNpcAnimation.ReviewBoxPrefab", "@ReviewBox");

            int moneyTypes = Enum.GetValues(typeof(TMoneyType)).Length;
            for (int i = 0; i < moneyTypes; ++i)
            {
                scene.Prefab(Node.Prefab("Chips/Chip" + i, "SingleChip"));
            }
            scene.Prefab(Node.Prefab("RewardAvatar", "GameBase.Avatar.BaseCharacter"));
            scene.Prefab(Node.Prefab("RewardAnimations", "Generic.NPC.RewardAnimations")
                    .Assets("m_ChipPrefabs", Enumerable.Range(0, moneyTypes).Select(i => "Chips/Chip" + i))
                    .Assets("m_GoldMaterials", new[] { "Materials/Gold0", "Materials/Gold1" }))
                 .Wire("@RewardAnimations", "RewardAnimations.m_AvatarPrefab", "@RewardAvatar")
                 .Default("SingleChip.m_Mats", t => SceneDef.AssetList(t, new[] { "Materials/Chip0", "Materials/Chip1" }));
            scene.Prefab(Node.Prefab("ClearanceNpcAnimation", "Generic.NPC.ClearanceNpcAnimation"))
                 .Wire("@ClearanceNpcAnimation", "ClearanceNpcAnimation.m_RewardPrefab", "@RewardAnimations")
                 .Default("Generic.NPC.ClearanceNpcAnimation.RewardAnimationTimes", t => TSceneNames.csGameScenes
                     .Select(s => new TRewardAnimationTime { RewardDropTime = 1f, RewardHideTime = 3f, MapsDropTime = 4f }).ToArray());
            scene.Build();

            // the chest holds the chips the reward colours
            Transform chest = Resources.Load<GameObject>("RewardAnimations").GetComponent<RewardAnimations>().m_TreasureBox.transform;
            for (int i = 0; i < 2; ++i)
            {
                var chip = new GameObject("Chip" + i, typeof(MeshRenderer));
                chip.transform.SetParent(chest);
            }

            Animation clips = Resources.Load<GameObject>("Npc").GetComponent<NpcAnimation>().m_Npc.animation;
            foreach (string clip in new[] { "Idle", "Speak1", "Speak2" })
            {
                clips.AddClip(new AnimationClip { name = clip }, clip);
            }
        }

        /// <summary>An NPC on its own with its text panel shown, as the wrappers make it; `call NpcAnimation.resetAnimation "..."`
        /// plays another message on it.</summary>
        static GameObject Npc()
        {
            DefineNpcs();
            NpcAnimation npc = NpcAnimation.CreateNpc();
            npc.OnSubtitlesCompletionEvent.AddListener(() => Log("the NPC has finished"));
            npc.TextBack.SetActive(true);
            npc.Init(Subtitles);
            return npc.gameObject;
        }

        static GameObject Wrapper(Func<GameObject> create)
        {
            DefineNpcs();
            return create();
        }

        /// <summary>The clearance NPC after FireIsland: a chip reward and a dress.</summary>
        static GameObject Clearance()
        {
            DefineNpcs();
            var info = new TGenericClearanceAnimationInfo();
            info.reset();
            info.sceneId = TSceneNames.csFireIsland;
            info.message = "恭喜过关！[interval=1]这是你的奖励。";
            info.moneyReward.moneyType = TMoneyType.mtChip;
            info.moneyReward.money = 500;
            TAvatarDefinitions.parseCombineAvatarKey("femaleGeneric/cloth_7/mat1", ref info.avatarReward);
            info.avatarReward.type = TAvatarDefinitions.cloth;
            return ClearanceNpcAnimation.CreateInstance(info, (go, done) => Log("the clearance NPC has finished (" + done.sceneId + ")"));
        }

        // ---------------------------------------------------------------- animation-type editor

        /// <summary>The tool scene's characters hold a clip of every category the editor lists (LandlordAvatarsCfgs.AvatarAnimations).</summary>
        static GameObject AnimationTool()
        {
            foreach (string prefab in new[] { "femaleGeneric", "maleGeneric" })
            {
                Animation animation = Resources.Load<GameObject>("Elements/" + prefab + "/" + prefab).GetComponent<Animation>();
                var names = animation.Cast<AnimationState>().Select(a => a.name).ToList();
                foreach (string category in LandlordAvatarsCfgs.AvatarAnimations.Where(c => !names.Any(n => n.StartsWith(c, StringComparison.OrdinalIgnoreCase))))
                {
                    animation.AddClip(new AnimationClip { name = category }, category);
                }
            }
            var go = new GameObject("AnimationsMgr");
            UnityRuntime.AddSceneComponent(go, typeof(AnimationsMgr));
            return go;
        }

        // ---------------------------------------------------------------- keyboard table harness

        /// <summary>Test sits on the room's table object: here the one holding RoomPlayerManager (its HandCardManager in a
        /// child), with the room's RoomBalanceManager in its Inspector field.</summary>
        static GameObject TableTest()
        {
            RoomPlayerManager table = UnityEngine.Object.FindObjectOfType<RoomPlayerManager>();
            if (table == null)
            {
                Log("Test sits on the room's table: enter a room first");
                return null;
            }
            var test = table.gameObject.AddComponent<Test>();
            test.roomBalanceManager = UnityEngine.Object.FindObjectOfType<GameModel.RoomBalanceManager>();
            return table.gameObject;
        }

        // ---------------------------------------------------------------- the delegates the screens are handed

        static readonly Listener s_Listener = new Listener();

        sealed class Listener : IReviewDelegate, IIslandsMapMgrDelegate
        {
            /// <summary>The review prompt's answer is kept by ReviewInfosMgr (yes opens the store's review page); the prompt goes.</summary>
            public void OnReviewButtonClick(GameObject sender, bool isGotoReview)
            {
                Log("review answer: " + (isGotoReview ? "review now" : "later"));
                ReviewInfosMgr.instance().setReviewInfo(isGotoReview);
                UnityEngine.Object.Destroy(sender.transform.root.gameObject);
            }

            public void onIslandsMapExit()
            {
                Log("the island map is closed");
                IslandsMapMgr.ClearInstance();
            }

            public void onIslandsMapSelected(int index)
            {
                Log("island " + index + " selected (" + TSceneNames.getSceneIdByIndex(index) + ")");
            }
        }

        // ---------------------------------------------------------------- island map, scenery

        static bool s_Map;

        /// <summary>The map prefab: an island per TSceneNames scene in a row 20 units before the map camera, the CanvasGroup.</summary>
        static void DefineMap()
        {
            if (s_Map)
            {
                return;
            }
            s_Map = true;
            int count = TSceneNames.csGameScenes.Length;
            var scene = new SceneDef("IslandsMap");
            scene.Prefab(Node.Prefab("IslandsMap", "Components.Map.IslandsMapMgr")
                .List("Maps", Enumerable.Range(0, count).Select(i => new Node("Island" + i, "Components.Map.IslandMap"))));
            scene.Build();
            IslandsMapMgr map = Resources.Load<GameObject>("IslandsMap").GetComponent<IslandsMapMgr>();
            for (int i = 0; i < map.Maps.Length; ++i)
            {
                map.Maps[i].transform.position = new Vector3((i - (count - 1) / 2f) * 3f, 0f, 20f);
            }
        }

        /// <summary>The map with each island's info from MapData.txt. A press on an island's collider is the player's
        /// pointer there: the map's pointer handlers (its EventTrigger in the prefab) read that position.</summary>
        static GameObject Map()
        {
            DefineMap();
            IslandsMapMgr map = IslandsMapMgr.CreateInstance(s_Listener);
            for (int i = 0; i < map.Maps.Length; ++i)
            {
                TMapInfo info;
                if (MapDataManager.Instance.GetMapInfo(TSceneNames.getSceneIdByIndex(i), out info))
                {
                    map.SetMapInfo(i, info);
                }
                GameObject island = map.Maps[i].ColliderObject;
                UnityImport.AddUIEventTrigger(island, EventTriggerType.PointerDown, data =>
                {
                    UnityRuntime.SetMouse(map.MapCam.WorldToScreenPoint(island.transform.position), true);
                    map.OnPointerDown(data);
                });
                UnityImport.AddUIEventTrigger(island, EventTriggerType.PointerUp, data =>
                {
                    UnityRuntime.SetMouse(map.MapCam.WorldToScreenPoint(island.transform.position), false);
                    map.OnPointerUp(data);
                });
            }
            return map.gameObject;
        }

        /// <summary>The table scenery: the room prefabs carry a RoomConfig (random yaw, two lightmaps).</summary>
        static GameObject Scenery()
        {
            var scene = new SceneDef("Scenery");
            foreach (string room in new[] { "SandRoom", "SilverRoom" })
            {
                scene.Prefab(Node.Prefab(room, "Components.GameScenes.RoomConfig"));
            }
            scene.Default("Components.GameScenes.RoomConfig.m_IsRandomRotation", t => true)
                 .Default("Components.GameScenes.RoomConfig.m_Lightmaps", t => SceneDef.AssetList(t, new[] { "Lightmaps/Far0", "Lightmaps/Far1" }));
            scene.Build();
            var go = new GameObject("ScenesMgr");
            UnityRuntime.AddSceneComponent(go, typeof(ScenesMgr));
            return go;
        }

        // ---------------------------------------------------------------- notices, Consign, CPA

        static GameObject ConsignBox()
        {
            Consign.CreateInstance(() => Log("Consign cancelled"));
            return UnityEngine.Object.FindObjectOfType<Consign>().gameObject;
        }

        static GameObject Cpa()
        {
            // CPAEvents.instance loads its prefab untyped (Resources.Load(path)), the stand-in's other asset of that name
            ((GameObject)Resources.Load("CPAEvents")).GetComponent<CPAEvents>();
            CPAEvents cpa = CPAEvents.instance();
            cpa.disposeGameLaunchEvent();
            return cpa.gameObject;
        }

        static bool s_Notices;

        /// <summary>The notice service's answer (TNotificationData) as its caller takes it: an upgrade notice is shown when
        /// VersionControl finds the version new, OK opens the download address, Close quits when the upgrade is forced;
        /// a message is shown as it is.</summary>
        public static void Notice(TNotificationType type, bool force, string version, string info, string url)
        {
            if (!s_Notices)
            {
                s_Notices = true;
                VersionControl.ForceQuit += () => { Log("forced upgrade refused: quit"); Application.Quit(); };
            }
            var data = new TNotificationData { type = type, force = force, value = version, info = info, url = url };
            if (data.type == TNotificationType.ntGameUpgrade)
            {
                VersionControl.ForceUpgrade = data.force;
                VersionControl.DownloadUrl = data.url;
                if (!VersionControl.checkUpgradeData(data.value))
                {
                    Log("no upgrade: version " + data.value + " is the client's");
                    return;
                }
            }
            MessageHintBox box = MessageHintBox.instance(data.type, data.info);
            box.ClickEvents.AddListener((sender, t, result) =>
            {
                Log("notice answer: " + result);
                if (t == TNotificationType.ntGameUpgrade)
                {
                    VersionControl.doGameUpgrade(result == TMessageBoxResult.mrOK);
                }
                MessageHintBox.destroy(sender);
            });
        }
    }
}
