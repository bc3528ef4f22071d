// The host example standing in for Unity's player: the registration screen's prefab "RegisterRoot", which src/ loads
// (NewRegisterScenes.createRegister) but doesn't hold. NewRegisterScenes, RegisterComm (RegWWW) and a CanvasGroup on the
// root; the wizard's two pages (page 0 with the Animator of its "Oversea" state), the agreement page and the result box,
// each holding its own items (the fields of the scripts' [Serializable] items, made by the deserialisation defaults, are
// moved under the page that shows them; a hint's text under the hint's parent). The male toggle starts on.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityHost
{
    public static class RegisterScreens
    {
        const string Path = "RegisterRoot";

        /// <summary>SceneTable.ServerScene: defines the prefab once (the login form, which opens it, is in ServerScene).</summary>
        public static void Prefab()
        {
            GameObject asset = Resources.Load<GameObject>(Path);
            if (asset == null || asset.transform.childCount > 0)
            {
                return;
            }
            var scene = new SceneDef(Path);
            scene.Prefab(Node.Prefab(Path, "UnityEngine.CanvasGroup", "Components.Register.RegisterComm", "Components.Register.NewRegisterScenes")
                .List("PageItems", new[] { new Node("Page0", "UnityEngine.Animator"), new Node("Page1") }))
                 .Wire("@" + Path, "Components.Register.NewRegisterScenes.RegWWW", "@" + Path);
            scene.Build();
            // the placeholder gave RegWWW a blank child of its own before the wire set the root's RegisterComm
            Object.DestroyImmediate(asset.transform.Find("RegWWW").gameObject, true);

            Move(asset, "Page0", "CheckItemUser.", "CheckItemPassword.", "CheckItemVerifyCode.", "=FirstButtonVerifyCode", "=ToggleOverSea",
                 "=ToggleMale", "=BtnPrev", "=BtnNext", "=BtnClose");
            Move(asset, "Page1", "CheckItemIdentifer.", "CheckItemRealName.", "CheckItemVerifyCode_Page1.", "=BtnAgreement", "=ToggleAgreement",
                 "=AgreementWarning", "=ButtonVerifyCode1", "=BtnPrev1", "=BtnNext1", "=BtnClose1");
            Move(asset, "AgreementPage", "AgreementItem.");
            Move(asset, "NotificationBox.NotificationBox", "NotificationBox.");
            Move(asset, "NotificationBox.NotificationBox/NotificationBox.NotificationSuccess", "=NotificationBox.TextSuccess",
                 "=NotificationBox.BtnLogin", "=NotificationBox.BtnSuccessClose");
            Move(asset, "NotificationBox.NotificationBox/NotificationBox.NotificationFailure", "=NotificationBox.TextFailure",
                 "=NotificationBox.BtnRetry", "=NotificationBox.BtnFailureClose");
            foreach (Transform hint in asset.GetComponentsInChildren<Transform>(true).Where(t => t.name.EndsWith(".TextHint.Hint")).ToList())
            {
                Transform parent = hint.parent.Find(hint.name.Substring(0, hint.name.Length - "Hint".Length) + "Parent");
                if (parent != null)
                {
                    hint.SetParent(parent, false);
                }
            }
            asset.transform.Find("Page0/ToggleMale").GetComponent<Toggle>().isOn = true;
        }

        /// <summary>Moves the root's children named by a prefix (or "=name" exactly) under the object at path.</summary>
        static void Move(GameObject asset, string path, params string[] names)
        {
            Transform target = asset.transform.Find(path);
            Transform parent = path.Contains('/') ? asset.transform.Find(path.Substring(0, path.LastIndexOf('/'))) : asset.transform;
            foreach (Transform child in parent.Cast<Transform>().ToList())
            {
                if (child != target && names.Any(n => n.StartsWith("=") ? child.name == n.Substring(1) : child.name.StartsWith(n)))
                {
                    child.SetParent(target, false);
                }
            }
        }
    }
}
