/*
 * A singleton that opens and closes UI panels on five layer transforms, keeping one list per layer
 * as a stack whose last entry is the visible panel. Each panel type's prefab path and layer come
 * from its UIAttribute, defaulting to "UIPrefab/" plus the type name and the Normal layer. Opening
 * hides the previous top and moves the panel to the end of its stack, loading it only when that
 * layer holds no panel of the exact type. Closing destroys panels and shows the new top again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager I { get; private set; }

    [SerializeField]
    private Transform backgroundLayer;

    [SerializeField]
    private Transform sceneLayer;

    [SerializeField]
    private Transform normalLayer;

    [SerializeField]
    private Transform popupLayer;

    [SerializeField]
    private Transform topLayer;

    Dictionary<UILayer, List<UIBase>> uiStacks = new Dictionary<UILayer, List<UIBase>>();
    private Dictionary<UILayer, Transform> layersDic;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        if (I == null)
        {
            I = this;
            DontDestroyOnLoad(gameObject);

            layersDic = new Dictionary<UILayer, Transform>(5);
            layersDic[UILayer.Background] = backgroundLayer;
            layersDic[UILayer.Scene] = sceneLayer;
            layersDic[UILayer.Normal] = normalLayer;
            layersDic[UILayer.Popup] = popupLayer;
            layersDic[UILayer.Top] = topLayer;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public Transform GetLayer(UILayer layer)
    {
        if (layer == UILayer.None)
        {
            return null;
        }

        // Only the five mapped layers resolve; any other UILayer value makes the indexer throw
        // KeyNotFoundException.
        return layersDic[layer];
    }

    #region 加载
    private (string, UILayer) GetTPathAndLayer<T>() where T : UIBase
    {
        return GetTPathAndLayer(typeof(T));
    }

    private (string, UILayer) GetTPathAndLayer(Type t)
    {
        var attr = t.GetAttribute<UIAttribute>();
        string tPath = string.Empty;
        UILayer uiLayer = UILayer.None;
        if (attr != null)
        {
            tPath = attr.Name;
            uiLayer = attr.Layer;
        }

        // Example: a type named ShopPanel with no attribute gives ("UIPrefab/ShopPanel", Normal).
        if (string.IsNullOrEmpty(tPath))
        {
            tPath = "UIPrefab/" + t.Name;
        }

        if (uiLayer == UILayer.None)
        {
            uiLayer = UILayer.Normal;
        }

        return (tPath, uiLayer);
    }

    public async UniTask<T> Open<T>() where T : UIBase
    {
        var (path, uiLayer) = GetTPathAndLayer<T>();
        // A stack is created on first use for each layer. Because the layer comes from the type,
        // Open and Close for one type always reach the same list.
        if (!uiStacks.TryGetValue(uiLayer, out var stack))
        {
            uiStacks[uiLayer] = new List<UIBase>(5);
            stack = uiStacks[uiLayer];
        }

        var peek = stack.LastOrDefault();
        // 在栈顶恢复
        if (peek != null && peek.GetType() == typeof(T))
        {
            // A panel already on top is shown again without reloading or reordering.
            peek.Show();
            return peek as T;
        }

        // 栈内恢复
        var target = stack.Find((x) => x.GetType() == typeof(T));
        // Types must match exactly, so a subclass of T is not treated as T.
        if (target == null)
        {
            // The new instance is parented to its layer's transform, and an error is thrown if it
            // fails to load or has no UIBase.
            var obj = await Loader.InstantiateAsync(path, GetLayer(uiLayer));
            if (obj == null)
            {
                throw new Exception($"UIManager cannot instantiate asset with path {path}");
            }
            target = obj.GetComponent<UIBase>();
            if (target == null)
            {
                throw new Exception($"UI Asset {path} donot have UIBase Component");
            }
        }
        else
        {
            // 清理重复
            stack.RemoveAll(x => x.GetType() == typeof(T));
        }

        // Example: with the stack [A, B, C], opening B finds and removes B, hides C, then shows B
        // and appends it, giving [A, C, B].
        if (peek != null)
        {
            peek.Hide();
        }

        target.Show();
        // Moving the panel to the last sibling draws it above the other panels under the same
        // layer transform.
        target.transform.SetAsLastSibling();
        stack.Add(target);

        return target as T;
    }

    public void Close<T>() where T : UIBase
    {
        var (_, uiLayer) = GetTPathAndLayer<T>();

        if (!uiStacks.TryGetValue(uiLayer, out var stack))
        {
            return;
        }

        var targetT = typeof(T);
        int i = 0;
        // Removing at i without incrementing keeps the index on the element that moved into that
        // slot, so every match is destroyed.
        while (i < stack.Count)
        {
            if (stack[i].GetType() == targetT)
            {
                Destroy(stack[i].gameObject);
                stack.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }

        var show = stack.LastOrDefault();
        // The new top was hidden when something opened above it, so it is shown again; an empty
        // stack shows nothing.
        if (show != null && !show.gameObject.activeSelf)
        {
            show.Show();
        }
    }

    public void Close(UIBase uiBase)
    {
        // The layer is found from the panel's type, which matches the stack Open used.
        var (_, uiLayer) = GetTPathAndLayer(uiBase.GetType());

        if (!uiStacks.TryGetValue(uiLayer, out var stack))
        {
            return;
        }

        int i = 0;
        while (i < stack.Count)
        {
            // Matches by reference, so only this instance is destroyed and other panels of the
            // same type stay. For example, closing B in [A, C, B] leaves [A, C] and shows C.
            if (stack[i] == uiBase)
            {
                Destroy(stack[i].gameObject);
                stack.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }

        var show = stack.LastOrDefault();
        if (show != null && !show.gameObject.activeSelf)
        {
            show.Show();
        }
    }
    #endregion
}
