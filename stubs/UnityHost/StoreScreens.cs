// The host example standing in for Unity's player: the store screens, which scenes src/ doesn't have hold. `add <Type>` of
// DressScenes, GenericStore or ExchangeStore places the screen as its scene would (objects, Inspector data, listeners),
// then does what its caller would: the dress store is started with the signed-in player (the
// Controller's entrance data and the archived login, as Controller hands them to CreateAvatarScene), the recharge store
// gets the signed-in user and a listener, the exchange store its address and a listener. The listeners stand for the missing
// recharge and exchange screens: they write what they are told to the log (`show` prints it), and the recharge screen's
// shows each product in a RechargeCellView cell (SetInfo with the product model), as that screen would.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GameBase;
using Generic.Store;
using UnityEngine;

namespace UnityHost
{
    public static class StoreScreens
    {
        /// <summary>The address the exchange store's Inspector field holds (any host: UNITY_WWW_REDIRECT sends it to the stand-in).</summary>
        public const string ExchangeUrl = "http://api.store-service.example/mobile-store/json/invoke";

        const int CellCount = 6;

        /// <summary>SceneTable.Place: the screen for a store type (null: refused, the log says why); known is false for any other type.</summary>
        public static GameObject Place(Type type, out bool known)
        {
            known = true;
            if (type == typeof(DressScenes)) return DressStore();
            if (type == typeof(GenericStore)) return Recharge();
            if (type == typeof(ExchangeStore)) return Exchange();
            known = false;
            return null;
        }

        static GameObject Build(SceneDef scene)
        {
            scene.Build();
            return UnityRuntime.RootObjects.Last(g => g.name == scene.Roots[0].Name);
        }

        static bool SignedIn(out TCharacterBase player, out TLoginInfo login)
        {
            var data = Controller.Instance.requireCloneData();
            player = data == null ? null : data.m_Character;
            login = GameArchive.Instance.onlineUser;
            if (player == null || string.IsNullOrEmpty(player.m_Name) || string.IsNullOrEmpty(login.userName))
            {
                UnityRuntime.Log("UnityHost: the store needs a signed-in player (sign in first)");
                return false;
            }
            return true;
        }

        // ---------------------------------------------------------------- dress store

        static Node Texts(Node node, params string[] names)
        {
            return node.Add(names.Select(n => new Node(n, "UnityEngine.UI.Text")).ToArray());
        }

        /// <summary>The dress store: the comms and the store on one object, the GUI (tabs, cells, detail panel), the preview
        /// character, the money panel, the scene's EventSystem (a cell click reads the selected object). The StorePopup the GUI
        /// confirms with is Resources' placeholder prefab (its texts and flags are the deserialisation defaults).</summary>
        static GameObject DressStore()
        {
            int tabs = Math.Max(Messages.csMaleDressTypes.Length, Messages.csFemaleDressTypes.Length);
            const string ui = "DressStore/DressUI";
            var cells = Enumerable.Range(0, CellCount).Select(i =>
                Texts(new Node("Cell" + i, "UnityEngine.UI.Image", "UnityEngine.UI.Button", "Generic.Store.PropCellView"), "TextName", "TextMoney", "TextLevel")
                    .Add(new Node("GiftFlag"), new Node("DressPropFlag"), new Node("DressNormalFlag"), new Node("EquipmentFlag"),
                         new Node("OwnerFlag"), new Node("DeadFlag")));
            var tabNodes = Enumerable.Range(0, tabs).Select(i =>
                Texts(new Node("ShowType" + i, "UnityEngine.UI.Toggle", "Generic.Store.CustomSpriteButton"), "TextCaption"));
            var detail = Texts(new Node("DetailInfoView", "Generic.Store.PropDetailView"), "TextDesc", "TextGrade", "TextName", "TextMoney", "TextValidity")
                .Add(Texts(new Node("Gift"), "TextGift"),
                     Texts(new Node("ButtonOperation", "UnityEngine.UI.Image", "UnityEngine.UI.Button"), "TextOperation"));

            var scene = new SceneDef("DressStore",
                new Node("DressStore", "Generic.Store.DressStore", "Generic.Store.DressPropComm", "Generic.Store.DressPropStore", "Generic.Store.DressScenes").Add(
                    Texts(new Node("PlayerInfo", "Generic.Store.StorePlayerInfo"), "TextMoney", "TextGold"),
                    new Node("Character", "GameBase.Avatar.BaseCharacter"),
                    new Node("DressUI", "Generic.Store.DressGUI")
                        .List("ShowTypes", tabNodes)
                        .List("Cells", cells)
                        .Add(new Node("CellsRoot", "UnityEngine.CanvasGroup"),
                             new Node("DetailRoot").Add(detail))),
                new Node("EventSystem", "UnityEngine.EventSystems.EventSystem"));
            for (int i = 0; i < tabs; ++i)
            {
                scene.On(ui + "/ShowType" + i, "CustomSpriteButton.SelectedEvents", ui, "DressGUI.OnToogleShowTypeSelected");
            }
            scene.On(ui + "/DetailRoot/DetailInfoView/ButtonOperation", "Button.onClick", ui, "DressGUI.OnDressButtonPurchaseClicked");

            TCharacterBase player;
            TLoginInfo login;
            GameObject root = Build(scene);
            if (SignedIn(out player, out login))
            {
                root.GetComponent<DressScenes>().Init(go => UnityRuntime.Log("UnityHost: dress store ready"),
                    root.GetComponentInChildren<StorePlayerInfo>(), player, login);
            }
            return root;
        }

        // ---------------------------------------------------------------- recharge and exchange

        static bool s_Cells;

        /// <summary>The recharge store and the list its screen fills (Cells); the screen's prefabs: a product cell (its texts,
        /// places and flag are the blank children a placeholder gives) and the product model it shows (a mesh).</summary>
        static GameObject Recharge()
        {
            if (!s_Cells)
            {
                s_Cells = true;
                var prefabs = new SceneDef("RechargeCells");
                prefabs.Prefab(Node.Prefab("RechargeCell", "Generic.Store.RechargeCellView"))
                       .Prefab(Node.Prefab("RechargeProduct", "UnityEngine.MeshRenderer"));
                prefabs.Build();
            }
            GameObject root = Build(new SceneDef("GenericStore", new Node("GenericStore", "Generic.Store.GenericStore").Add(new Node("Cells"))));
            var store = root.GetComponent<GenericStore>();
            store.Scenes = new StoreListener(root.transform.Find("Cells"));
            TCharacterBase player;
            TLoginInfo login;
            if (SignedIn(out player, out login))
            {
                store.SetCurrentUser(login.userName, login.password);
            }
            return root;
        }

        static GameObject Exchange()
        {
            GameObject root = Build(new SceneDef("ExchangeStore", new Node("ExchangeStore", "GameBase.ExchangeStore")));
            var store = root.GetComponent<ExchangeStore>();
            store.PropsStoreUrl = ExchangeUrl;
            store.PropsStoreDelegate = new StoreListener();
            return root;
        }
    }

    /// <summary>The screens that would show the recharge and exchange stores' answers: each answer goes to the log; the
    /// recharge screen shows the product list in its cells.</summary>
    public sealed class StoreListener : IGenericStoreScenes, IExchangeStoreDelegate
    {
        readonly Transform m_Cells;

        public StoreListener(Transform cells = null)
        {
            m_Cells = cells;
        }

        static void Tell(string what, bool valid, object data, string error)
        {
            UnityRuntime.Log("UnityHost: " + what + (valid ? " " : " (not valid) ") + Describe(data) + (string.IsNullOrEmpty(error) ? "" : " error: " + error));
        }

        /// <summary>An answer's public fields, name=value; arrays item by item.</summary>
        static string Describe(object o)
        {
            if (o == null) return "null";
            if (o is string s) return "\"" + s + "\"";
            if (o.GetType().IsPrimitive || o.GetType().IsEnum) return Convert.ToString(o, CultureInfo.InvariantCulture);
            if (o is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(Describe)) + "]";
            return "{" + string.Join(" ", o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Select(f => f.Name + "=" + Describe(f.GetValue(o)))) + "}";
        }

        public void didReceiveReceiptResult(bool isVerified, TReceiptResult result, string error) { Tell("receipt result", isVerified, result, error); }
        /// <summary>A RechargeCell per product, in place of the last list's cells.</summary>
        public void didReceiveProducts(bool isValid, TProduct[] products, string error)
        {
            Tell("products", isValid, products, error);
            if (!isValid)
            {
                return;
            }
            foreach (Transform old in m_Cells)
            {
                UnityEngine.Object.Destroy(old.gameObject);
            }
            foreach (TProduct product in products)
            {
                var cell = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("RechargeCell"));
                cell.transform.SetParent(m_Cells);
                cell.GetComponent<RechargeCellView>().SetInfo(product, Resources.Load<GameObject>("RechargeProduct"));
            }
        }
        public void didEncashStart(string productId) { Tell("encash start", true, productId, null); }
        public void didReceivePropsArray(bool isValid, TPropsItem[] propsArray, string errorString) { Tell("exchange props", isValid, propsArray, errorString); }
        public void didReceiveBuyPropsResult(bool isValid, TBuyPropsResult result, string errorString) { Tell("exchange bought", isValid, result, errorString); }
        public void didReceiveMoneyInfos(bool isValid, TPropsMoneyInfos infos, string errorString) { Tell("exchange money", isValid, infos, errorString); }
    }
}
