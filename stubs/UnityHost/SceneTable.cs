// The host example standing in for Unity's player: the scene table (scene name -> GameObjects, their scripts in Awake order, the references and listeners the scene files hold).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityHost
{
    public static class SceneTable
    {
        static Assembly s_Game;

        /// <summary>The game's scripts (src/, Game.dll); types are looked up by name so the host builds whatever the game holds.</summary>
        public static Assembly GameAssembly
        {
            get
            {
                if (s_Game == null)
                {
                    s_Game = Assembly.Load("Game");
                }
                return s_Game;
            }
        }

        static readonly string[] s_Names = { Program.EntrySceneName, "ServerScene", "GameRoomScene", "CreateAvatarScene", "BalanceScene" };

        public static IEnumerable<string> Names { get { return s_Names; } }

        public static bool IsKnown(string name)
        {
            return s_Names.Contains(name);
        }

        /// <summary>UnityRuntime.SceneBuilder: what Application.LoadLevel(name) finds in the build's scene list.</summary>
        public static bool Build(string name)
        {
            SceneDef scene = Define(name);
            if (scene == null)
            {
                return false;
            }
            scene.Build();
            return true;
        }

        static SceneDef Define(string name)
        {
            switch (name)
            {
                case Program.EntrySceneName: return EntryScene();
                case "ServerScene": return ServerScene();
                case "GameRoomScene": return GameRoomScene();
                case "CreateAvatarScene": return CreateAvatarScene();
                case "BalanceScene": return BalanceScene();
            }
            return null;
        }

        // ================================================================== the scenes

        /// <summary>Build index 0: ApplicationEntryScenes (Awake: LaunchManager, Controller; OnEnable: LoadLevel ServerScene).</summary>
        static SceneDef EntryScene()
        {
            return new SceneDef(Program.EntrySceneName,
                new Node("ApplicationEntry", "ApplicationEntryScenes"));
        }

        /// <summary>Sign-in and server list. GameServerScene's Awake hands the scene to the Controller, which shows the login
        /// form or signs in; RoomPlayerAvatar (static Instance) and AudioSourceMgr (FindObjectOfType) are awake before it.</summary>
        static SceneDef ServerScene()
        {
            CharacterClips();
            RegisterScreens.Prefab();
            var scene = new SceneDef("ServerScene",
                PlayersAvatar(),
                Audio(),
                new Node("ServerScene", "GameServerScene").Add(
                    new Node("ServerListSprite", "ServerListSprite")
                        .List("ServerInfoSpriteList", Enumerable.Range(0, 6).Select(i => new Node("Server" + i, "ServerInfoSprite", "UnityEngine.UI.Button"))),
                    InfoSprite("PlayerInfoSprite"),
                    new Node("ToolBar", "RoomToolBar")));
            // each server cell is a button wired to its ServerInfoSprite
            for (int i = 0; i < 6; ++i)
            {
                string cell = "ServerScene/ServerListSprite/Server" + i;
                scene.On(cell, "Button.onClick", cell, "ServerInfoSprite.DoButtonCliceEvent");
            }
            return scene;
        }

        /// <summary>The hall and the table. One object holds GameRoomScene, GameModelScene, RoomInfo and
        /// GameHallScene, last of all so that GameHallScene.Awake (Controller.GameRoomSceneAwake) finds the other InstanceScenes
        /// and an awake table (the chat bubbles too: back from a balance it shows the great-win notice at once; the chest with
        /// its hint bubble too: back from a hand it shows the task at once).</summary>
        static SceneDef GameRoomScene()
        {
            string[] seats = Seats(false);
            string[] anchors = Seats(true);
            string bottom = seats[SeatIndex("stBottom", 0)];

            var players = seats.Select(s => s == bottom
                ? new Node(s, "RoomPlayer", "HandCardManager").Add(new Node("DragManager", "HandCardDragManager"))
                : new Node(s, "RoomPlayer"));

            var scene = new SceneDef("GameRoomScene",
                new Node("Main Camera", "UnityEngine.Camera"),     // Camera.main: the peek at the own hidden groups (CardListShower)
                PlayersAvatar(),
                Audio(),
                new Node("ToolBar", "RoomToolBar"),
                new Node("RoomPlayerInfoMgr", "RoomPlayerInfoManager")
                    .List("PlayerInfos", seats.Select(s => InfoSprite(s))),
                new Node("RoomPlayerMgr", "RoomPlayerManager", "DealCardMachine")
                    .List("Players", players)
                    .List("OutCardEffectParent", seats.Select(s => new Node("OutCardEffect_" + s)))
                    .Assets("OutCardPrefabs", EnumNames("SwaneeActionType", 7).Select(a => "OutCardEffect_" + a))
                    .Strings("HuaYangTitle", HuaYangTitles())
                    .Add(new Node("WinnerHandCardRoot", "ScripCardListSprite"),
                         new Node("WinCardTitle", "WinCardTitle", "UnityEngine.Animator")),
                new Node("OperationBar", "OperationBar", "UnityEngine.Animator"),
                new Node("EatMatchPop", "EatMatchPopupManager").Add(
                    new Node("EatPopup", "EatMatchPopup"),
                    new Node("MatchPopup1", "EatMatchPopup"),
                    new Node("MatchPopup2", "EatMatchPopup")),
                new Node("GameOverLayer", "GameOverLayer")
                    .List("HuPopList", seats.Select(s => new Node("HuPop_" + s).Inactive())),
                new Node("RoomBalanceManager", "GameModel.RoomBalanceManager")
                    .List("goldIngostsTarget", anchors.Select(s => new Node("GoldIngots_" + s)))
                    .List("roomBalances", seats.Select(s => new Node("RoomBalance_" + s, "GameModel.RoomBalance"))),
                new Node("BtnStart", "UnityEngine.UI.Button"),
                new Node("TuoGuanObj", "UnityEngine.UI.Button").Inactive(),
                new Node("ChatManager", "ChatManager")
                    .List("UserBubbles", seats.Select(s => new Node("Bubble_" + s, "ChatBubble"))),
                new Node("ChestScene", "Chest.ChestScene"),
                new Node("GameRoomScene", "GameRoomScene", "GameModel.GameModelScene", "RoomInfo", "GameHallScene"));

            // the card prefab (ScripCardSprite: a material per card number 0..20, the full and the half mesh) that the deal
            // machine clones for the stock (with the marker of where a peng came from; the cards dealt into the own hand can be
            // clicked and dragged until a kan or a discard turns that off), and the capacities the card lists hold in the Inspector
            scene.Prefab(Node.Prefab("ScripCard", "ScripCardSprite", "BumpDirection"))
                 .Wire("RoomPlayerMgr", "DealCardMachine.DealCardObject", "@ScripCard")
                 .Default("ScripCardSprite.ScripMaterials", t => SceneDef.AssetList(t, Enumerable.Range(0, 21).Select(i => "Cards/Card" + i)))
                 .Default("ScripCardSprite.ScripMesh", t => SceneDef.AssetList(t, new[] { "Cards/FullMesh", "Cards/HalfMesh" }))
                 .Default("ScripCardSprite.m_IsCanOperation", t => true)
                 .Default("BumpDirection.m_Postion", t => new List<Vector3> { new Vector3(-20f, 0f, 0f), new Vector3(0f, 20f, 0f), new Vector3(20f, 0f, 0f) })
                 .Default("CardListSprite.MaxCardCount", t => DeckSize)
                 .Default("ScripCardListSprite.MaxCardCount", t => FaceCount);

            // the gold ingot prefab of the settlement animation (a colour per point value 1, 2, 4, 5, 6, 8, 10), the point
            // text colours (top, bottom) of each seat's settlement, and a material on every renderer
            scene.Prefab(Node.Prefab("GoldIngots", "GameModel.GoldIngots"))
                 .Wire("RoomBalanceManager", "RoomBalanceManager.goldIngotsPrefab", "@GoldIngots")
                 .Default("GameModel.GoldIngots.colors", t => new List<Color> { Color.white, Color.green, Color.cyan, Color.blue, Color.magenta, Color.yellow, Color.red })
                 .Default("GameModel.RoomBalance.textWinnerColor", t => new List<Color> { Color.yellow, Color.red })
                 .Default("GameModel.RoomBalance.textLoserColor", t => new List<Color> { Color.white, Color.gray })
                 .Default("UnityEngine.MeshRenderer.sharedMaterials", t => SceneDef.AssetList(t, new[] { "Materials/Default" }));

            // the card-list prefab that the eat and bi popups clone per shape (its CardList and Toggle children): the toggle's
            // change reaches its SelectableCardList, the prefab's own link
            scene.Prefab(Node.Prefab("SelectableCardList", "SelectableCardList"))
                 .On("@SelectableCardList/Toggle", "Toggle.onValueChanged", "@SelectableCardList", "SelectableCardList.OnSelectChanged");
            foreach (string popup in new[] { "EatPopup", "MatchPopup1", "MatchPopup2" })
            {
                scene.Wire("EatMatchPop/" + popup, "EatMatchPopup.CardListPrefab", "@SelectableCardList");
            }

            // the deal machine sits on the table's object with the seats (Test.cs takes both from one object)
            scene.Wire("GameOverLayer", "GameOverLayer.PlayerManager", "RoomPlayerMgr")
                 .Wire("GameOverLayer", "GameOverLayer.DealCardMachine", "RoomPlayerMgr")
                 .Wire("GameRoomScene", "GameModelScene.m_DealCardMachine", "RoomPlayerMgr")
                 .Wire("RoomBalanceManager", "RoomBalanceManager.roomPlayerInfoManager", "RoomPlayerInfoMgr")
                 .Wire("GameRoomScene", "GameHallScene.SelfPlayerInfo", "RoomPlayerInfoMgr/" + bottom);

            // the persistent listeners of the scene file
            scene.On("BtnStart", "Button.onClick", "GameRoomScene", "GameRoomScene.DoStartGameEvent")
                 .On("TuoGuanObj", "Button.onClick", "GameRoomScene", "GameRoomScene.OnCancleDelegate")
                 .On("ChatManager", "ChatManager.ChatInputEndEvent", "GameRoomScene", "GameRoomScene.OnChat")
                 .On("ChestScene", "ChestScene.OnUpdateMoneyEvent", "GameRoomScene", "GameRoomScene.AddSelfMoney")
                 .On("OperationBar", "OperationBar.OperationEvent", "GameRoomScene", "GameModelScene.OnOperationBarEvent")
                 .On("OperationBar/BtnEat", "Button.onClick", "OperationBar", "OperationBar.OnButtonEatClick")
                 .On("OperationBar/BtnBump", "Button.onClick", "OperationBar", "OperationBar.OnButtonBumpClick")
                 .On("OperationBar/BtnWin", "Button.onClick", "OperationBar", "OperationBar.OnButtonWinClick")
                 .On("OperationBar/BtnCancle", "Button.onClick", "OperationBar", "OperationBar.OnButtonCancleClick")
                 .On("EatMatchPop", "EatMatchPopupManager.EatEvent", "GameRoomScene", "GameModelScene.OnEatMatchEvent")
                 .On("EatMatchPop/EatPopup", "EatMatchPopup.SelectChangedEvent", "EatMatchPop", "EatMatchPopupManager.OnSelectChange")
                 .On("EatMatchPop/MatchPopup1", "EatMatchPopup.SelectChangedEvent", "EatMatchPop", "EatMatchPopupManager.OnSelectChange")
                 .On("EatMatchPop/MatchPopup2", "EatMatchPopup.SelectChangedEvent", "EatMatchPop", "EatMatchPopupManager.OnSelectChange")
                 .On("RoomPlayerMgr/" + bottom, "HandCardManager.OutCardEvent", "GameRoomScene", "GameModelScene.OnOutCard")
                 .On("RoomPlayerMgr/" + bottom + "/SortButton", "Button.onClick", "RoomPlayerMgr/" + bottom, "HandCardManager.OnSortButtonClick");
            return scene;
        }

        /// <summary>Avatar creation: the audio sources (FindObjectOfType), the GUI, the model and the preview character are awake
        /// before CreateAvatarScene.Awake uses them.</summary>
        static SceneDef CreateAvatarScene()
        {
            CharacterClips();
            string[] categories = StaticStrings("TAvatarDefinitions", "MeshCategories") ?? new[] { "eye", "skin", "cloth", "hair" };
            var scene = new SceneDef("CreateAvatarScene",
                new Node("CreateAvatarAudioSources", "Components.CreateAvatar.CreateAvatarAudioSources"),
                new Node("GUI", "Components.CreateAvatar.CreateAvatarGUI")
                    .List("SelectElementButtons", categories.Select(c => new Node(c, "Components.CreateAvatar.SelectElementButton")))
                    .Add(new Node("BtnCreate", "UnityEngine.UI.Button"),
                         new Node("BtnRandom", "UnityEngine.UI.Button"),
                         new Node("BtnExit", "UnityEngine.UI.Button")),
                new Node("Model", "Components.CreateAvatar.CreateAvatarModel"),
                new Node("TargetCharacter", "GameBase.Avatar.BaseCharacter"),
                new Node("CreateAvatarScene", "Components.CreateAvatar.CreateAvatarScene"));
            scene.On("GUI/BtnCreate", "Button.onClick", "GUI", "CreateAvatarGUI.OnButtonCreateClicked")
                 .On("GUI/BtnRandom", "Button.onClick", "GUI", "CreateAvatarGUI.OnButtonRandomClicked")
                 .On("GUI/BtnExit", "Button.onClick", "GUI", "CreateAvatarGUI.OnButtonExitClicked");
            foreach (string c in categories)
            {
                scene.On("GUI/" + c + "/BtnPrev", "Button.onClick", "GUI/" + c, "SelectElementButton.OnButtonPrevClicked")
                     .On("GUI/" + c + "/BtnNext", "Button.onClick", "GUI/" + c, "SelectElementButton.OnButtonNextClicked");
            }
            return scene;
        }

        /// <summary>The result screen: one row per seat (the winner in row 0), the hua-yang titles, and the audio sources it plays.</summary>
        static SceneDef BalanceScene()
        {
            int rows = Seats(false).Length;
            return new SceneDef("BalanceScene",
                Audio(),
                new Node("BalanceManager", "BalanceScene.BalanceManager")
                    .List("playerBalanceInfos", Enumerable.Range(0, rows).Select(i => new Node("Row" + i, "BalanceScene.PlayerBalanceInfo")))
                    .Strings("HuaYangTitle", HuaYangTitles()));
        }

        /// <summary>The deck: 20 faces (小 一..十, 大 壹..拾) four times. A card list of the table holds at most the deck,
        /// a column list (the hand, the melds) at most a column per face.</summary>
        const int FaceCount = 20;
        const int DeckSize = FaceCount * 4;

        // ------------------------------------------------------------------ parts several scenes hold

        /// <summary>A seat's info panel; the exp pop-up text carries the Animator that PlayGradeExpAnimation drives.</summary>
        static Node InfoSprite(string name)
        {
            return new Node(name, "RoomPlayerInfoSprite")
                .Add(new Node("AddExpValue", "UnityEngine.UI.Text", "UnityEngine.Animator"));
        }

        /// <summary>The seat avatars (RoomPlayerAvatar.PlayerCharacter, indexed by TSeatType).</summary>
        static Node PlayersAvatar()
        {
            return new Node("PlayersAvatar", "RoomPlayerAvatar")
                .List("PlayerCharacter", Seats(false).Select(s => new Node("Avatar_" + s, "CombineCharacter")));
        }

        static bool s_CharacterClips;

        /// <summary>The clips the character prefabs (Resources "Elements/&lt;prefab&gt;/&lt;prefab&gt;", TCharacterCategories) hold: one per
        /// name prefix that CharacterCfg, BaseCharacter and AvatarsAnimations sort them by, and a second win clip (AnimationConfigs.txt
        /// gives "win" to the player, "win2" to computer seats); RoomPlayerAvatar asks for "FashionShow" and "pass" by name.</summary>
        static void CharacterClips()
        {
            if (s_CharacterClips)
            {
                return;
            }
            s_CharacterClips = true;
            foreach (string prefab in new[] { "femaleGeneric", "maleGeneric" })
            {
                Animation animation = Resources.Load<GameObject>("Elements/" + prefab + "/" + prefab).GetComponent<Animation>();
                foreach (string clip in new[] { "startPose", "idle", "FashionShow", "play", "pass", "win", "win2", "lose" })
                {
                    animation.AddClip(new AnimationClip { name = clip }, clip);
                }
            }
        }

        /// <summary>AudioSourceMgr with its clips: background 0 (server list) and 1 (room), and a laugh per TSex.</summary>
        static Node Audio()
        {
            return new Node("AudioSourceMgr", "AudioSourceMgr")
                .Assets("m_BackClips", new[] { "Audio/ServerBackground", "Audio/RoomBackground" })
                .Assets("m_WinSmileClip", EnumNames("GameBase.TSex", 2).Select(s => "Audio/WinSmile_" + s));
        }

        // ------------------------------------------------------------------ data the scene files hold

        /// <summary>The TSeatType seats 0..3 by name (with the centre anchor stLast when asked).</summary>
        static string[] Seats(bool withCentre)
        {
            Type t = FindType("TSeatType", false) ?? FindType("GameBase.TSeatType", false);
            int count = 4;
            if (withCentre)
            {
                count = SeatIndex("stLast", 4) + 1;
            }
            var names = new string[count];
            for (int i = 0; i < count; ++i)
            {
                names[i] = NameOf(t, i) ?? "seat" + i;
            }
            return names;
        }

        static int SeatIndex(string member, int fallback)
        {
            Type t = FindType("TSeatType", false) ?? FindType("GameBase.TSeatType", false);
            if (t != null && t.IsEnum && Enum.IsDefined(t, member))
            {
                return Convert.ToInt32(Enum.Parse(t, member));
            }
            return fallback;
        }

        /// <summary>Member names by value 0..n-1 (as many as the enum has from 0 on, at least <paramref name="atLeast"/>).</summary>
        static IEnumerable<string> EnumNames(string typeName, int atLeast)
        {
            Type t = FindType(typeName, false);
            var names = new List<string>();
            if (t != null && t.IsEnum)
            {
                int max = Enum.GetValues(t).Cast<object>().Select(v => Convert.ToInt32(v)).DefaultIfEmpty(-1).Max();
                for (int i = 0; i <= max; ++i)
                {
                    names.Add(NameOf(t, i) ?? i.ToString());
                }
            }
            for (int i = names.Count; i < atLeast; ++i)
            {
                names.Add(i.ToString());
            }
            return names;
        }

        /// <summary>The first declared member with that value (TSeatType.stSelf and THuaYang.None are later aliases).</summary>
        static string NameOf(Type t, int value)
        {
            if (t == null || !t.IsEnum)
            {
                return null;
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static).OrderBy(f => f.MetadataToken))
            {
                if (Convert.ToInt32(f.GetValue(null)) == value)
                {
                    return f.Name;
                }
            }
            return null;
        }

        /// <summary>HuaYangTitle[(int)huaYang - 1]: the title of each THuaYang from 1 on, as the scene's Inspector list holds them.</summary>
        static IEnumerable<string> HuaYangTitles()
        {
            var titles = new Dictionary<string, string>
            {
                { "hyPaoShuang", "跑双" },
                { "hyQiDui", "小七对" },
                { "hyShuangLong", "双龙" },
                { "hyWuFu", "五福" },
            };
            List<string> names = EnumNames("THuaYang", 5).Skip(1).ToList();
            return names.Select(n => titles.TryGetValue(n, out string title) ? title : n);
        }

        static string[] StaticStrings(string typeName, string field)
        {
            Type t = FindType(typeName, false);
            FieldInfo f = t == null ? null : t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            return f == null ? null : f.GetValue(null) as string[];
        }

        // ------------------------------------------------------------------ types, add

        /// <summary>A type by full name or, when only one type has it, by simple name; the game's scripts first, then the engine's.</summary>
        public static Type FindType(string name, bool tell)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var assemblies = new List<Assembly>();
            try
            {
                assemblies.Add(GameAssembly);
            }
            catch (Exception)
            {
            }
            assemblies.Add(typeof(GameObject).Assembly);
            assemblies.Add(typeof(SceneTable).Assembly);
            foreach (Assembly a in assemblies)
            {
                Type t = a.GetType(name, false);
                if (t != null)
                {
                    return t;
                }
            }
            foreach (Assembly a in assemblies)
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(x => x != null).ToArray();
                }
                var hits = types.Where(x => x.Name == name || x.FullName == name || (x.FullName != null && x.FullName.Replace('+', '.') == name)).ToList();
                if (hits.Count == 1)
                {
                    return hits[0];
                }
                if (hits.Count > 1)
                {
                    Type comp = hits.Count(x => typeof(Component).IsAssignableFrom(x)) == 1 ? hits.First(x => typeof(Component).IsAssignableFrom(x)) : null;
                    if (comp != null)
                    {
                        return comp;
                    }
                    if (tell)
                    {
                        Console.WriteLine("error: " + name + " is ambiguous: " + string.Join(", ", hits.Select(x => x.FullName)));
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>`add`: a new root GameObject with the component, given the scene's deserialisation defaults before it awakes.</summary>
        public static GameObject Place(Type type)
        {
            bool known;
            GameObject screen = StoreScreens.Place(type, out known);
            if (!known) screen = PropScreens.Place(type, out known);
            if (!known) screen = ScreenRecipes.Place(type, out known);
            if (known)
            {
                return screen;   // null: the screen refused (the log says why)
            }
            var go = new GameObject(type.Name);
            UnityRuntime.AddSceneComponent(go, type);
            return go;
        }
    }
}
